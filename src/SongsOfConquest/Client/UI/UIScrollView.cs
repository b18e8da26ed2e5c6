/*
 * Scrolls a child ScrollRect under program control. It can move by a full page forward or back, or
 * center on a given transform. Each request stops any running motion and the user's drag inertia,
 * and completes the previous Async. It then computes a target anchored position clamped to the
 * content bounds. A coroutine moves the content there at a fixed speed and completes the request's
 * Async on arrival. A pointer entering the view also stops the motion and completes the Async.
 */
using System.Collections;
using Fennelia.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
    public class UIScrollView : UITransform, IUIScrollView, IPointerEnterHandler
    {
        /// <summary>
        /// Units per second for the coroutine. For example, a distance of 768 takes about half a
        /// second.
        /// </summary>
        private const float SCROLL_SPEED = 1536f;

        private ScrollRect _scrollRect;
        private Async _currentAsync;
        
        private ScrollRect GetScrollRect()
        {
            // Searches this object and its children once and caches the first ScrollRect found.
            if (_scrollRect == null)
                _scrollRect = GetComponentInChildren<ScrollRect>();

            return _scrollRect;
        }

        protected override void Init()
        {
            // Sets the ScrollRect's wheel and trackpad sensitivity before the base initialization
            // runs.
            GetScrollRect().scrollSensitivity = GetScrollSpeedForPlatform(Application.platform);
            base.Init();
        }

        private float GetScrollSpeedForPlatform(RuntimePlatform platform)
        {
            return 27;
        }

        public Vector2 NormalizedScrollPosition
        {
            get { return GetScrollRect().normalizedPosition; }
            set { GetScrollRect().normalizedPosition = value; }
        }

        public Async ScrollPrevious()
        {
            ScrollRect scrollRect = GetScrollRect();
            // -1 is passed for each axis the ScrollRect allows and 0 for the others, so a disabled
            // axis is not paged.
            return Scroll(
                scrollRect.horizontal ? -1 : 0,
                scrollRect.vertical ? -1 : 0);
        }

        public Async ScrollNext()
        {
            ScrollRect scrollRect = GetScrollRect();
            return Scroll(
                scrollRect.horizontal ? 1 : 0,
                scrollRect.vertical ? 1 : 0);
        }

        /// <summary>
        /// Moves one viewport size per call, clamped between zero and content size minus viewport
        /// size; for example a 300 high view over 1000 of content from 600 stops at 700. Content
        /// moves left to scroll right, so horizontal positions run from zero down.
        /// </summary>
        private Async Scroll(float xScroll, float yScroll)
        {
            ScrollRect scrollRect = GetScrollRect();
            // StopMovement clears the ScrollRect's inertia velocity, so leftover drag momentum
            // does not fight the coroutine.
            scrollRect.StopMovement();
            var rectTransform = scrollRect.transform as RectTransform;

            float x = 0;
            float y = 0;
            if (yScroll != 0)
            {
                float pageHeight = rectTransform.sizeDelta.y;
                float maxHeight = (scrollRect.content.sizeDelta.y - rectTransform.sizeDelta.y);
                float newPosition = scrollRect.content.anchoredPosition.y + (pageHeight * yScroll); 
                y = Mathf.Max(0, Mathf.Min(maxHeight, newPosition));
            }

            if (xScroll != 0)
            {
                float pageWidth = rectTransform.sizeDelta.x;
                float maxWidth = (scrollRect.content.sizeDelta.x - rectTransform.sizeDelta.x);
                float newPosition = scrollRect.content.anchoredPosition.x - (pageWidth * xScroll); 
                x = Mathf.Min(0, Mathf.Max(-maxWidth, newPosition));
            }

            // The old request is completed before the new Async replaces it, so no caller waits
            // forever on a superseded scroll.
            StopAndComplete();

            _currentAsync = new Async();
            StartCoroutine(TweenToPosition(new Vector2(x, y), SCROLL_SPEED));
            return _currentAsync;
        }

        public Async ScrollTo(IUITransform transform)
        {
            // ScrollTo needs the underlying Unity transform of a UITransform in order to measure
            // its position.
            RectTransform target = (transform as UITransform).transform as RectTransform;
            return CenterOn(target);
        }

        private Async CenterOn(RectTransform toCenterOn)
        {
            ScrollRect scrollRect = GetScrollRect();
            scrollRect.StopMovement();
            var scrollRectTransform = scrollRect.transform as RectTransform;

            float x = 0;
            float y = 0;

            if (scrollRect.vertical)
            {
                float maxHeight = (scrollRect.content.sizeDelta.y - scrollRectTransform.sizeDelta.y);
                float centeredPosition = GetVerticalPosition(scrollRectTransform, scrollRect.content, toCenterOn);
                y = Mathf.Max(0, Mathf.Min(maxHeight, centeredPosition));
            }

            if (scrollRect.horizontal)
            {
                float maxWidth = (scrollRect.content.sizeDelta.x - scrollRectTransform.sizeDelta.x);
                float centeredPosition = GetHorizontalPosition(scrollRectTransform, scrollRect.content, toCenterOn);
                x = Mathf.Min(0, Mathf.Max(-maxWidth, centeredPosition));
            }

            StopAndComplete();
            
            _currentAsync = new Async();
            StartCoroutine(TweenToPosition(new Vector2(x, y), SCROLL_SPEED));
            return _currentAsync;
        }

        private static float GetVerticalPosition(RectTransform scroll, RectTransform content, RectTransform toCenterOn)
        {
            // In the scroll view's local space this is the distance from the content origin down
            // to the target, minus half the view height. For a target 500 below the content origin
            // in a 400 high view, it gives 500 - 200 = 300, which is then clamped to 0 through the
            // content height minus 400.
            return scroll.InverseTransformPoint(content.position).y - scroll.InverseTransformPoint(toCenterOn.position).y - (scroll.sizeDelta.y / 2);
        }

        private static float GetHorizontalPosition(RectTransform scroll, RectTransform content, RectTransform toCenterOn)
        {
            // The mirrored horizontal form uses negative positions. For a target 500 right of the
            // content origin in a 400 wide view, it gives -500 + 200 = -300, which is then clamped
            // to between minus the overflow width and 0.
            return scroll.InverseTransformPoint(content.position).x - scroll.InverseTransformPoint(toCenterOn.position).x + (scroll.sizeDelta.x / 2);
        }

        private IEnumerator TweenToPosition(Vector2 wantedPosition, float speed)
        {
            ScrollRect scrollRect = GetScrollRect();
            bool isDone = false;
            while (!isDone)
            {
                // Each frame moves at most deltaTime times speed, so the motion has a constant
                // velocity regardless of frame rate.
                scrollRect.content.anchoredPosition = Vector2.MoveTowards(scrollRect.content.anchoredPosition, wantedPosition, Time.deltaTime * speed);
                float dist = Vector2.Distance(scrollRect.content.anchoredPosition, wantedPosition);
                // Stops within one unit of the target, then snaps exactly onto it after the loop.
                isDone = dist < 1;
                yield return new WaitForEndOfFrame();
            }

            scrollRect.content.anchoredPosition = wantedPosition;
            StopAndComplete();
        }

        /// <summary>
        /// User interaction takes precedence, so the programmatic scroll ends where it is and its
        /// awaiting caller is released.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            StopAndComplete();
        }

        private void StopAndComplete()
        {
            // Stops every coroutine started by this component, which includes any running
            // TweenToPosition.
            StopAllCoroutines();

            if (_currentAsync != null)
            {
                _currentAsync.Complete();
                _currentAsync = null;
            }
        }
    }
}
