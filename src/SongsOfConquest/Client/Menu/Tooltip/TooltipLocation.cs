using System;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Tooltip
{
	/// <summary>
	/// A Point location stores its point in _bl and has no corners; a Rectangle stores four corners
	/// in BL, TL, TR, BR order.
	/// </summary>
	public readonly struct TooltipLocation
	{
		// Scratch‑pad so we don't allocate each call. (No locking—Unity main thread.)
		private static readonly Vector3[] CORNER_BUFFER = new Vector3[4];

		// Rectangle corners  (valid for Rectangle & RectTransform modes)
		private readonly Vector2 _bl;          // bottom‑left (always present when not Point)
		private readonly Vector2 _tl;          // top‑left
		private readonly Vector2 _tr;          // top‑right
		private readonly Vector2 _br;          // bottom‑right

		private readonly TooltipLocationMode _mode;
		private readonly TooltipAnchor[] _anchors;

		public TooltipLocationMode Mode => _mode;
		public TooltipAnchor[] Anchors => _anchors;

		/// <summary>Primary point (for Point mode the touch; otherwise the center).</summary>
		public Vector2 Point => _mode == TooltipLocationMode.Point ? _bl : Center;

		// Corner and edge helpers – identical, no extra storage
		public Vector2 BottomLeft => _bl;
		public Vector2 TopLeft => _tl;
		public Vector2 TopRight => _tr;
		public Vector2 BottomRight => _br;
		public Vector2 TopCenter => (_tl + _tr) * 0.5f;
		public Vector2 RightCenter => (_tr + _br) * 0.5f;
		public Vector2 BottomCenter => (_bl + _br) * 0.5f;
		public Vector2 LeftCenter => (_bl + _tl) * 0.5f;
		/// <summary>
		/// Center averages opposite corners, which assumes a parallelogram, as GetWorldCorners
		/// returns.
		/// </summary>
		public Vector2 Center => (_bl + _tr) * 0.5f;

		/// <summary>
		/// Construct a Point‑only location.
		/// </summary>
		public TooltipLocation(Vector2 point)
		{
			// Clearing the whole struct first satisfies the rule that every field is assigned, and
			// leaves the unused corners at zero.
			this = default;              // zero all other fields
			_bl = point;
			_mode = TooltipLocationMode.Point;
			_anchors = Array.Empty<TooltipAnchor>();
		}

		/// <summary>
		/// Construct a rectangle location from four world‑space corners.
		/// </summary>
		/// <param name="cornerPoints">
		/// Must contain exactly 4 entries in the order [BL, TL, TR, BR].
		/// </param>
		public TooltipLocation(Vector3[] cornerPoints, TooltipAnchor[] anchors = null)
		{
			if (cornerPoints == null) throw new ArgumentNullException(nameof(cornerPoints));
			if (cornerPoints.Length != 4)
				throw new ArgumentException("cornerPoints must contain exactly 4 elements (BL/TL/TR/BR).", nameof(cornerPoints));

			_mode = TooltipLocationMode.Rectangle;
			_bl = cornerPoints[0];
			_tl = cornerPoints[1];
			_tr = cornerPoints[2];
			_br = cornerPoints[3];
			// A null anchor list becomes empty, so Anchors is never null.
			_anchors = anchors ?? Array.Empty<TooltipAnchor>();
		}

		/// <summary>
		/// Convenience overload: build a rectangle location directly from any RectTransform.
		/// </summary>
		public TooltipLocation(RectTransform transform, TooltipAnchor[] anchors = null)
			: this(ExtractWorldCorners(transform), anchors) { }

		private static Vector3[] ExtractWorldCorners(RectTransform transform)
		{
			if (transform == null) throw new ArgumentNullException(nameof(transform));
			// The shared buffer is overwritten on every call, which relies on single-threaded use;
			// the constructor copies the values out immediately.
			transform.GetWorldCorners(CORNER_BUFFER);
			return CORNER_BUFFER; // copied by reference; we don’t mutate after this
		}
	}
}
