using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// UI Line Renderer
    /// The 'Points' on the renderer are given in coordinates normalized to the rect of the graphics object.
    /// </summary>
    public class UILineRenderer : MaskableGraphic
    {
        /// <summary>
        /// The thickness of each line segment
        /// </summary>
        [SerializeField]
        [Tooltip("The thickness of the lines")]
        private float _lineThickness = 2;

        /// <summary>
        /// Should a line be drawn between the end and start
        /// </summary>
        [SerializeField]
        [Tooltip("Should a line be drawn between the end and start")]
        private bool _closed = true;

        /// <summary>
        /// At runtime, you can update this array and setAllDirty, and it'll redraw the lines
        /// </summary>
        [SerializeField]
        [Tooltip("Points to draw lines between")]
        private Vector2[] _points;
        
        /// <summary>
        /// Assigning the same array instance is ignored, so after editing elements in place
        /// SetAllDirty must be called directly for the change to redraw.
        /// </summary>
        public Vector2[] Points {
            get => _points;
            set {
                if (_points == value)
                    return;
                _points = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// Changes smaller than 0.001 are treated as no change and trigger no redraw.
        /// </summary>
        public float LineThickness {
            get => _lineThickness;
            set {
                if (Math.Abs(_lineThickness - value) < 0.001f)
                    return;
                _lineThickness = value;
                SetAllDirty();
            }
        }

        public bool Closed {
            get => _closed;
            set {
                if (_closed == value)
                    return;
                _closed = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// These two buffers are reused for every segment, so the array CreateLineSegment returns
        /// is overwritten by the next call and must be consumed before then.
        /// </summary>
        private Vector2[] _verticesBuffer = new Vector2[4];
        private UIVertex[] _vboBuffer = new UIVertex[4];

        /// <summary>
        /// The UVs follow the vertex order start-minus, start-plus, end-plus, end-minus, mapping
        /// the whole texture once onto each segment.
        /// </summary>
        private static readonly Vector2[] defaultUvs = { new(0, 1), new(0, 0), new(1, 0), new(1, 1) };

        /// <summary>
        /// Forces a rebuild on enable so the mesh reflects any point or thickness changes made
        /// while disabled.
        /// </summary>
        protected override void OnEnable() {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh) {
            vh.Clear();

            // Fewer than two points draw nothing, and a single point never produces a closing
            // segment; a null array throws here.
            if (_points.Length <= 1)
                return;

            // Each adjacent pair becomes its own quad, so n points give n-1 quads, plus one more
            // when closed.
            for (int pointIndex = 1; pointIndex < _points.Length; pointIndex++) {
                Vector2 start = TransformPoint(_points[pointIndex - 1]);
                Vector2 end = TransformPoint(_points[pointIndex]);

                var linePoints = CreateLineSegment(start, end);
                vh.AddUIVertexQuad(linePoints);
            }

            // The closing segment joins the last point back to the first; with exactly two points
            // this draws the same line a second time.
            if (_closed) {
                Vector2 start = TransformPoint(_points[_points.Length - 1]);
                Vector2 end = TransformPoint(_points[0]);

                var linePoints = CreateLineSegment(start, end);
                vh.AddUIVertexQuad(linePoints);
            }
        }

        /// <summary>
        /// Transform a point from normalized UI points (0,0 is the bottom left corner and 1,1 the top right)
        /// to Vertex points (positions on the control relative to its pivot)
        /// </summary>
        /// <param name="point">The UI point to transforming to a vertex.</param>
        private Vector2 TransformPoint(Vector2 point) {
            // Points are read relative to the rect's current size, so resizing the rect scales the
            // whole line without touching the points.
            RectTransform rectTransform = this.rectTransform;
            Vector2 pivot = rectTransform.pivot;
            Vector2 size = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
            // With a 200x100 rect and pivot (0.5, 0.5), the point (1, 1) becomes (100, 50) and (0,
            // 0) becomes (-100, -50).
            return (point - pivot) * size;
        }

        /// <summary>
        /// Generate vertices for a set of 4 points that will cover the line
        /// between start and end.
        /// </summary>
        /// <param name="start">The start of the line.</param>
        /// <param name="end">The end of the line.</param>
        private UIVertex[] CreateLineSegment(Vector2 start, Vector2 end) {
            // This is the unit perpendicular to the segment scaled to half the thickness, so the
            // quad spans the full thickness centred on the line. If start equals end, normalized
            // gives zero and the quad collapses to nothing.
            Vector2 offset = new Vector2(start.y - end.y, end.x - start.x).normalized * _lineThickness / 2;

            // The corner order must match defaultUvs and keep the quad winding consistent for
            // AddUIVertexQuad.
            _verticesBuffer[0] = start - offset;
            _verticesBuffer[1] = start + offset;
            _verticesBuffer[2] = end + offset;
            _verticesBuffer[3] = end - offset;

            for (int i = 0; i < _verticesBuffer.Length; i++) {
                UIVertex vertex = UIVertex.simpleVert;
                // Every vertex takes the Graphic's colour, so the whole line is tinted uniformly.
                vertex.color = color;
                vertex.position = _verticesBuffer[i];
                vertex.uv0 = defaultUvs[i];
                _vboBuffer[i] = vertex;
            }

            return _vboBuffer;
        }
    }
}
