/*
 * Slides a UI element's anchored position from _startPos toward _endPos at _speed units per
 * second, then snaps back to the start and repeats while DoMove is true.
 */
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
	[RequireComponent(typeof(RectTransform))]
	public class LoopingMoveRectTransform : MonoBehaviour
	{
		// ==================== Serialized Fields ====================

		[SerializeField] private Vector2 _startPos = Vector3.one;
		[SerializeField] private Vector2 _endPos = Vector3.one;
		[SerializeField] private float _speed = 1f;

		// ==================== Public Fields ====================

		public bool DoMove = true;

		// ==================== Private Fields ====================

		private RectTransform _rectTransform;

		// ==================== MonoBehaviours ====================

		private void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();

			// Each loop, including the first, begins at _startPos.
			_rectTransform.anchoredPosition = _startPos;
		}
		private void Update()
		{
			if (!DoMove)
			{
				return;
			}
			// MoveTowards caps the step so the element never overshoots; start (0,0), end (100,0)
			// and speed 50 give two seconds per pass.
			_rectTransform.anchoredPosition = Vector2.MoveTowards(_rectTransform.anchoredPosition, _endPos, _speed * Time.deltaTime);

			// Within 0.01 of the end counts as arrived.
			if (Vector2.Distance(_rectTransform.anchoredPosition, _endPos) <= 0.01f)
			{
				_rectTransform.anchoredPosition = _startPos;
			}
		}
	}
}
