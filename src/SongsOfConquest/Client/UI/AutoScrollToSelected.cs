/*
 * Keeps the selected control inside a ScrollRect's viewport. Refresh scans the content's children,
 * attaches a UISelectionProxy to each Selectable it finds and maps that Selectable to the child
 * that contains it. When a proxy reports a selection, HandleSelection converts the viewport and
 * that child into content space. It then shifts the content's anchored position by the smallest
 * amount that brings the padded child fully into view, either with a tween or instantly. Awake
 * must run before Refresh. Enabling the component registers the proxies and disabling it unhooks
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    [RequireComponent(typeof(ScrollRect))]
    [DisallowMultipleComponent]
    public class AutoScrollToSelected : MonoBehaviour, IAutoScrollToSelected
    {
        #region Serialized Properties

        [FormerlySerializedAs("scrollHorizontal"), SerializeField]
        private bool _scrollHorizontal = true;

        [FormerlySerializedAs("scrollVertical"), SerializeField]
        private bool _scrollVertical = true;

        [Tooltip("When scrolling to a Selectable, oftentimes you want some extra padding space around the selected object (rather than it being right at the very edge of the viewport). This property adjusts that horizontally. If a LayoutGroup is used, this value should typically match the left/right padding value.")]
        [FormerlySerializedAs("horizontalPadding"), SerializeField, Min(0)]
        private float _horizontalPadding;

        [Tooltip("When scrolling to a Selectable, oftentimes you want some extra padding space around the selected object (rather than it being right at the very edge of the viewport). This property adjusts that vertically. If a LayoutGroup is used, this value should typically match the top/bottom padding value.")]
        [FormerlySerializedAs("verticalPadding"), SerializeField, Min(0)]
        private float _verticalPadding;
        
        [SerializeField]
        private bool _animate = true;

        [SerializeField]
        private float _duration = 0.2f;

        [SerializeField]
        private Ease _ease = Ease.OutQuart;

        [Tooltip("If true the auto refresh triggered on Enable will be delayed by 1 frame. This is helpful for when the Scroll View is modified " +
            "the same frame but after it's enabled")]
        [SerializeField]
        private bool _delayRefreshOnEnable = false;

        #endregion

        /// <summary>
        /// Cached once in Awake from the ScrollRect, so assigning a different content or viewport
        /// to the ScrollRect later is not picked up.
        /// </summary>
        private RectTransform _content;
        private RectTransform _viewport;
        private ScrollRect _scrollRect;
        /// <summary>
        /// Keyed by the Selectable that was found, valued with the content child that is scrolled
        /// into view and the proxy whose event was hooked; created lazily by Clear.
        /// </summary>
        private Dictionary<Selectable, Entry> _selectableToEntry;
        private bool _hasSetup;

        /// <summary>
        /// Awake runs before OnEnable, so the references are cached before the first Refresh uses
        /// them.
        /// </summary>
        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
            _content = _scrollRect.content;
            _viewport = _scrollRect.viewport;
            _hasSetup = true;
        }

        private void OnEnable()
        {
            // The one-frame delay lets children that are added or changed after enabling in the
            // same frame be included in the scan.
            if (_delayRefreshOnEnable)
            {
                StartCoroutine(RefreshNextFrame());
            }
            else
            {
                Refresh();
            }
        }

        private IEnumerator RefreshNextFrame()
        {
            yield return null;

            Refresh();
        }

        private void OnDisable()
        {
            // Unhooks every proxy so selections made while disabled do not move the content.
            Clear();
        }

        /// <summary>
        /// Re-evaluates children RectTransforms searching for any Selectable elements (recursively).
        /// Call this manually whenever the children are modified.
        /// </summary>
        public void Refresh()
        {
            // Guards against a Refresh call from another object's Awake that runs before this
            // component's Awake.
            if (!_hasSetup)
            {
                throw new System.InvalidOperationException("Has not Run its Awake() yet");
            }

            if (_content == null)
            {
                throw new System.InvalidOperationException("Content transform of the ScrollRect was not assigned.");
            }

            if (_viewport == null)
            {
                throw new System.InvalidOperationException("Viewport transform of the ScrollRect was not assigned.");
            }

            // Clear runs first so proxies from the previous scan are unhooked and no handler is
            // subscribed twice across refreshes.
            Clear();
            SearchTransform(_content);
        }

        /// <summary>
        /// Skips the proxy event and applies the same scrolling directly; forceSnap skips the tween
        /// even when animation is enabled.
        /// </summary>
        public void ForceFocusOn(Selectable selectable, bool forceSnap = false)
        {
            HandleSelection(selectable, forceSnap);
        }

        /// <summary>
        /// Visits only direct children of parent. It goes deeper only through an AutoScrollParent,
        /// which may point the search at a different subtree.
        /// </summary>
        private void SearchTransform(RectTransform parent)
        {
            foreach (RectTransform rect in parent)
            {
                if (rect.TryGetComponent(out AutoScrollParent autoscroll))
                {
                    // Descendants found through the redirect are registered with their own direct
                    // child of SearchInstead as the scroll target, not with this marker's
                    // transform.
                    RectTransform actual = autoscroll.SearchInstead != null ? 
                        autoscroll.SearchInstead : rect;

                    SearchTransform(actual);
                    // Without IsSelectable the marker's own object is only a container, so the
                    // method moves on after searching inside it.
                    if (!autoscroll.IsSelectable)
                    {
                        continue;
                    }
                }

                // The child is checked first and its descendants second; GetComponentInChildren
                // returns only the first match, so a child holding several Selectables registers
                // just one of them.
                Selectable selectable = rect.GetComponent<Selectable>();
                if (selectable == null)
                {
                    selectable = rect.GetComponentInChildren<Selectable>();
                }

                if (selectable == null)
                    continue;

                // An existing proxy is reused. The proxy disallows multiple instances, so each
                // Selectable object carries at most one.
                var proxy = selectable.GetComponent<UISelectionProxy>();
                if (proxy == null)
                    proxy = selectable.gameObject.AddComponent<UISelectionProxy>();

                proxy.OnSelect += HandleSelection;

                // The entry stores the direct child (rect), not the Selectable's own transform, so
                // the whole row or cell is brought into view.
                _selectableToEntry[selectable] = new Entry(rect, proxy);
            } 
        }

        private void Clear()
        {
            // Sized by the content's direct child count as a first guess; the dictionary still
            // grows when a nested search finds more.
            if (_selectableToEntry == null)
                _selectableToEntry = new Dictionary<Selectable, Entry>(_content.childCount);

            // Only this component's handler is removed, so other subscribers to the same proxies
            // keep their callbacks.
            foreach (var entry in _selectableToEntry.Values)
            {
                if (entry.Proxy != null)
                    entry.Proxy.OnSelect -= HandleSelection;
            }

            _selectableToEntry.Clear();
        }

        private void HandleSelection(UISelectionProxy proxy, BaseEventData eventData)
        {
            // Maps the proxy back to the Selectable on the same object, which is the key that
            // SearchTransform stored.
            var selectable = proxy.gameObject.GetComponent<Selectable>();
            HandleSelection(selectable);            
        }

        /// <summary>
        /// Immutable pair held per registered Selectable.
        /// </summary>
        private readonly struct Entry
        {
            public readonly RectTransform RootTransform;
            public readonly UISelectionProxy Proxy;

            public Entry(RectTransform rootTransform, UISelectionProxy proxy)
            {
                RootTransform = rootTransform;
                Proxy = proxy;
            }
        }

        /// <summary>
        /// Maps the min and max corners from transform's local space through world space into
        /// target's local space, so two rects from different transforms can be compared in one
        /// coordinate system.
        /// </summary>
        private static Rect ConvertToLocal(Rect rect, RectTransform transform, RectTransform target)
        {
            Vector3 min = rect.min;
            Vector3 max = rect.max;

            Matrix4x4 from = transform.localToWorldMatrix;
            Matrix4x4 to  = target.worldToLocalMatrix;

            min = from.MultiplyPoint3x4(min);
            max = from.MultiplyPoint3x4(max);

            min = to.MultiplyPoint3x4(min);
            max = to.MultiplyPoint3x4(max);

            // Only two corners are mapped, so the result is the axis-aligned box spanned by those
            // two points.
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        private void HandleSelection(Selectable selectable, bool forceSnap = false)
        {
            bool InvalidSizeVector(Vector2 size)
            {
                return size.x <= 0 || size.y <= 0;
            }

            // A zero or negative size means layout has not produced real sizes yet, so the method
            // leaves the position unchanged.
            if (InvalidSizeVector(_content.rect.size) || InvalidSizeVector(_viewport.rect.size))
            {
                return;
            }

            // Both the viewport and the target are expressed in content space, so the overlaps
            // computed below translate directly into anchored-position offsets.
            var localViewport = ConvertToLocal(_viewport.rect, _viewport, _content);

            // Ensure the element is a child of the content panel, otherwise we should ignore it.
            // It could also be disabled
            if (!_selectableToEntry.TryGetValue(selectable, out Entry entry))
            {
                return;
            }

            var target = entry.RootTransform;
            var localTarget = ConvertToLocal(target.rect, target, _content);

            // Padding enlarges the area that must be visible. For example, with a horizontal
            // padding of 10, a child spanning 280 to 340 must fit 270 to 350.
            var padding = localTarget;
            padding.xMin -= _horizontalPadding;
            padding.yMin -= _verticalPadding;
            padding.xMax += _horizontalPadding;
            padding.yMax += _verticalPadding;

            var newPosition = _content.anchoredPosition;

            // Each overhang is subtracted from the position. With a viewport of 0 to 300 and a
            // padded target of 270 to 350, the right overhang of 50 moves x by -50. A padded
            // target of -20 to 320, which is wider than the viewport, gives +20 and then -20, a
            // net change of 0.
            if (_scrollHorizontal)
            {
                if (padding.xMin < localViewport.xMin)
                {
                    newPosition.x -= padding.xMin - localViewport.xMin;
                }

                if (padding.xMax > localViewport.xMax)
                {
                    newPosition.x -= padding.xMax - localViewport.xMax;
                }
            }

            if (_scrollVertical)
            {
                if (padding.yMin < localViewport.yMin)
                {
                    newPosition.y -= padding.yMin - localViewport.yMin;
                }

                if (padding.yMax > localViewport.yMax)
                {
                    newPosition.y -= padding.yMax - localViewport.yMax;
                }
            }

            if (_animate && !forceSnap)
            {
                // Kills any running tween on the content first, so a quick run of selections does
                // not leave two tweens fighting over the position.
                _content.DOKill();
                _content.DOAnchorPos(newPosition, _duration).SetEase(_ease);
            }
            else
            {
                _content.anchoredPosition = newPosition;
            }
        }
    }
}
