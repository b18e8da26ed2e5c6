/*
 * A UI element on top of UnityTransform. It adds RectTransform accessors, tooltip and detail
 * storage, and pointer handling. Update polls the input manager each frame and raises click,
 * right-click and drag callbacks. It uses GetLocalMousePoint to hit-test the pointer and convert
 * it into local and 0..1 relative coordinates. Tooltip data lives in _tooltip, and GetDetails
 * copies it into one reused PlainTextDetails unless SetDetails stored a different IDetails as an
 * override. Dragging the element itself is handed to a UIDraggable component that DraggingEnabled
 * adds or removes.
 */
using System;
using SongsOfConquest.Client.Menu;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Details;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SongsOfConquest.Client.UI
{
	public class UITransform : UnityTransform, IUITransform
	{
		public Action<IUITransform> OnTooltipShownEvent { get; set; }
		public Action<IUITransform> OnTooltipHiddenEvent { get; set; }
		public IntegratedTooltip? IntegrateTooltip { get; set; } = null;


		/// <summary>
		/// Returns sizeDelta unless its length is zero, in which case the rect's actual size is
		/// used. sizeDelta is zero for an element stretched exactly to its anchors, as after
		/// FillParent.
		/// </summary>
		public Vector2 Size
		{
			get
			{
				var rect = transform as RectTransform;
				return rect.sizeDelta.magnitude > 0.0f ? rect.sizeDelta : new Vector2(rect.rect.width, rect.rect.height);
			}
			set
			{
				// The base setter writes sizeDelta for a RectTransform; the Vector2 widens to
				// Vector3 with z = 0.
				base.Size = value;
			}
		}

		public Vector2 SizeDelta
		{
			get => (transform as RectTransform).sizeDelta;
			set => (transform as RectTransform).sizeDelta = value;
		}


		public Action<IUITransform> OnDragged { get; set; }
		public Action<IUITransform> OnDropped { get; set; }


		public Action OnDraggedOutside { get; set; }
		public Action OnRightDraggedOutside { get; set; }

		public Action<UnityEngine.Vector2> OnDraggedInside { get; set; }
		public Action<UnityEngine.Vector2> OnClickedInside { get; set; }
		public Action<UnityEngine.Vector2> OnRightClickedInside { get; set; }

		public Action OnClickedOutside { get; set; }
		[SerializeField]
		TooltipDescription _tooltip;
		[SerializeField]
		SongsOfConquest.Client.InputManagement.Icons.InputIcon _inputIcon;

		PlainTextDetails _textDetails = new PlainTextDetails();
		IDetails _overriddenDetails;
		IDetails[] _secondaryDetails;

		bool _startedDraggingInside = false;
		bool _isDraggingInside = false;

		private Vector2 _lastDraggedInsidePos = Vector2.zero;

		private UIDraggable _draggable;

		/// <summary>
		/// Enabling adds a UIDraggable whose drag and drop callbacks forward this element to
		/// OnDragged and OnDropped. Disabling clears those callbacks before destroying the
		/// component, because Destroy only takes effect at the end of the frame. Setting the
		/// current value again does nothing.
		/// </summary>
		public bool DraggingEnabled
		{
			get => _draggable != null;
			set
			{
				if (value && _draggable == null)
				{
					var draggable = gameObject.AddComponent<UIDraggable>();
					draggable.OnDragged += () =>
					{
						OnDragged.SafeInvoke(this);
					};
					draggable.OnDropped += () =>
					{
						OnDropped.SafeInvoke(this);
					};
					_draggable = draggable;
					return;
				}

				if (!value && _draggable != null)
				{
					_draggable.OnDragged = null;
					_draggable.OnDropped = null;
					GameObject.Destroy(_draggable);
					_draggable = null;
					return;
				}
			}
		}

		/// <summary>
		/// Needs a CanvasGroup on the same GameObject. Without one, reads return 1 and writes are
		/// dropped.
		/// </summary>
		public float Alpha
		{
			get
			{
				var canvasGroup = GetComponent<CanvasGroup>();
				return canvasGroup != null ? canvasGroup.alpha : 1.0f;
			}
			set
			{
				var canvasGroup = GetComponent<CanvasGroup>();
				if (canvasGroup != null)
				{
					canvasGroup.alpha = value;
				}
			}
		}

		public Vector2 AnchorMin { get => ((RectTransform)transform).anchorMin; set => ((RectTransform)transform).anchorMin = value; }
		public Vector2 AnchorMax { get => ((RectTransform)transform).anchorMax; set => ((RectTransform)transform).anchorMax = value; }
		public Vector2 OffsetMin { get => ((RectTransform)transform).offsetMin; set => ((RectTransform)transform).offsetMin = value; }
		public Vector2 OffsetMax { get => ((RectTransform)transform).offsetMax; set => ((RectTransform)transform).offsetMax = value; }
		public Vector2 Pivot { get => ((RectTransform)transform).pivot; set => ((RectTransform)transform).pivot = value; }
		public Vector2 AnchoredPosition { get => ((RectTransform)transform).anchoredPosition; set => ((RectTransform)transform).anchoredPosition = value; }
		public Rect Rectangle => ((RectTransform)transform).rect;

		private IUITransform _parent;
		/// <summary>
		/// Hides the base Parent. The value is cached after the first lookup, so reparenting
		/// through the Transform directly leaves it stale. The setter attaches to the given
		/// element's transform, or to the root when the value is not a UITransform, and then resets
		/// local scale to one.
		/// </summary>
		public new IUITransform Parent
		{
			get
			{
				if (_parent == null)
				{
					_parent = transform.parent.GetComponent<IUITransform>();
				}
				return _parent;
			}
			set
			{
				_parent = value;
				transform.SetParent((value as UITransform)?.transform);
				transform.localScale = Vector3.one; // Reset scaling
			}
		}

		public InputManagement.Icons.InputIcon InputIcon => _inputIcon;

		public void SetInputIcon(InputManagement.ActionReference? inputActionId)
		{
			if (_inputIcon != null)
			{
				_inputIcon.SetInputAction(inputActionId);
			}
		}

		public void RebuildLayout()
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
		}

		public virtual TooltipDescription Tooltip
		{
			get => _tooltip;

			set => _tooltip = value;
		}

		public void SetTooltip(string header, string text)
		{
			Tooltip = new TooltipDescription(header, text, -1);
		}
		public void SetTooltip(string text)
		{
			Tooltip = new TooltipDescription(text);
		}


		private Canvas _canvas = null;
		/// <summary>
		/// Cached on the first call. GetComponentInParent also checks this object, so the nearest
		/// Canvas up the hierarchy is used.
		/// </summary>
		public Canvas GetCanvas()
		{
			if (_canvas == null)
			{
				_canvas = transform.GetComponentInParent<Canvas>();
			}
			return _canvas;
		}

		public Vector2 LocalPosition { get => ((RectTransform)transform).anchoredPosition; set => ((RectTransform)transform).anchoredPosition = value; }

		/// <summary>
		/// Priority order: the stored override, then null when no tooltip exists, then the tooltip
		/// copied into _textDetails. The same PlainTextDetails instance is returned on every call,
		/// so a caller holding it sees later changes.
		/// </summary>
		public IDetails GetDetails(Vector2 mousePosition)
		{
			if (_overriddenDetails != null)
				return _overriddenDetails;

			if (_tooltip == null)
				return null;

			_textDetails.Title = _tooltip.Header;
			_textDetails.TitleKey = _tooltip.HeaderKey;
			_textDetails.Text = _tooltip.Text;
			_textDetails.TextKey = _tooltip.TextKey;

			return _textDetails;
		}

		public IDetails[] GetAllSecondaryDetails(Vector2 mousePosition) => _secondaryDetails;

		public void SetSecondaryDetails(IDetails[] details) => _secondaryDetails = details;

		/// <summary>
		/// Null clears the tooltip text, creating an empty tooltip if needed, and drops any
		/// override. PlainTextDetails are copied into the tooltip so GetDetails rebuilds them from
		/// there. Any other IDetails is stored as the override and leaves the tooltip fields as
		/// they were.
		/// </summary>
		public void SetDetails(IDetails details)
		{
			if (details == null)
			{
				_tooltip ??= new TooltipDescription("", "");
				_overriddenDetails = null;
				_tooltip.Header = string.Empty;
				_tooltip.HeaderKey = string.Empty;
				_tooltip.Text = string.Empty;
				_tooltip.TextKey = string.Empty;
				return;
			}

			if (details is PlainTextDetails plainDetails)
			{
				_tooltip ??= new TooltipDescription("", "");
				_tooltip.Header = plainDetails.Title;
				_tooltip.HeaderKey = plainDetails.TitleKey;
				_tooltip.Text = plainDetails.Text;
				_tooltip.TextKey = plainDetails.TextKey;
				_overriddenDetails = null;
				return;
			}

			_overriddenDetails = details;
		}

		public void OnToolTipShown()
		{
			OnTooltipShownEvent.SafeInvoke(this);
		}

		public void OnToolTipHidden()
		{
			OnTooltipHiddenEvent.SafeInvoke(this);
		}

		/// <summary>
		/// Keeps the rect inside the canvas pixel rect by clamping Position between pixelRect.min -
		/// rect.min and pixelRect.max - rect.max. For example, a 100x40 rect with a centre pivot on
		/// a 1920x1080 canvas starting at the origin gives x in [50, 1870] and y in [20, 1060].
		/// </summary>
		public void ClampToScreen()
		{
			Vector3 newPos = Position;

			RectTransform rt = transform as RectTransform;


			Vector3 minPosition = GetCanvas().pixelRect.min - rt.rect.min;
			Vector3 maxPosition = GetCanvas().pixelRect.max - rt.rect.max;

			newPos.x = Mathf.Clamp(Position.x, minPosition.x, maxPosition.x);
			newPos.y = Mathf.Clamp(Position.y, minPosition.y, maxPosition.y);

			Position = newPos;
		}

		private void Update()
		{
			if (!Active)
				return;

			// Processing only starts if one of these three callbacks is set. Subscribing only
			// OnRightClickedInside or OnClickedOutside does not enable it.
			if (OnDraggedInside == null && OnDraggedOutside == null && OnClickedInside == null)
				return;

			var inputManager = InputManagement.InputManagerStaticAccessUnsafe.Current;
			bool inputActive = inputManager?.Screen.Primary.IsActive ?? false;
			bool secondaryInputActive = inputManager?.Screen.Secondary.IsActive ?? false;
			bool gotInactive = inputManager?.Screen.Primary.BecameInactiveThisFrame ?? false;
			bool gotActive = inputManager?.Screen.Primary.BecameActiveThisFrame ?? false;
			bool gotActiveAlt = inputManager?.Screen.Secondary.BecameActiveThisFrame ?? false;

			// OnClickedOutside fires on a primary press while the pointer is over some UI object
			// and the selected object is a different one.
			if (EventSystem.current.IsPointerOverGameObject() && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject != gameObject)
			{
				if (gotActive)
				{
					OnClickedOutside?.Invoke();
				}
			}

			// Continues only while a button is held or the primary button changed state this
			// frame. When inputManager is null, every flag is false and this returns, so the
			// dereference below is reached only with a manager.
			if (!inputActive && !gotInactive && !gotActive && !secondaryInputActive)
				return;
			var gotMouseInside = GetLocalMousePoint(inputManager.Screen.Primary.Position, out Vector2 localPoint, out Vector2 relativePoint);

			// A primary press inside raises the click, resets the drag state and records the press
			// point. That point is the origin for the drag threshold.
			if (gotActive && gotMouseInside)
			{
				OnClickedInside?.Invoke(relativePoint);
				_isDraggingInside = false;
				_lastDraggedInsidePos = localPoint;
			}
			if (gotActiveAlt && gotMouseInside)
			{

				OnRightClickedInside?.Invoke(relativePoint);

			}
			// Records whether the primary press began inside. OnDraggedInside fires only for drags
			// that started inside.
			if (gotActive)
			{
				_startedDraggingInside = gotMouseInside;
			}

			// Only releasing the primary button ends a drag. Releasing the secondary button leaves
			// _isDraggingInside set.
			if (gotInactive)
			{
				_isDraggingInside = false;
			}

			{
				if (inputActive | secondaryInputActive)
				{
					if (!_isDraggingInside)
					{
						// A drag starts once the pointer is more than 3 local units from the last
						// press-inside point. A press that started outside is still measured from
						// that older point.
						if (Vector2.Distance(_lastDraggedInsidePos, localPoint) > 3.0f)
						{
							_isDraggingInside = true;
						}

					}

					// Once dragging, the pointer inside raises OnDraggedInside, but only for drags
					// begun inside. The pointer outside raises the outside callback for each
					// button still held.
					if (_isDraggingInside)
					{
						if (gotMouseInside)
						{
							if (_startedDraggingInside)
							{
								OnDraggedInside?.Invoke(relativePoint);
							}
						}
						else
						{
							if (inputActive)
							{
								OnDraggedOutside?.Invoke();
							}
							if (secondaryInputActive)
							{
								OnRightDraggedOutside?.Invoke();
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Tests the rect against the screen point, then shifts localPoint so that (0,0) is the
		/// rect's bottom-left corner, and divides by the size for relativePoint. For example, with
		/// a 200x100 rect, a centre pivot and a pointer at local (50,-25), localPoint is (150,25)
		/// and relativePoint is (0.75,0.25). Both are filled even when the pointer is outside, in
		/// which case relativePoint falls beyond 0..1.
		/// </summary>
		bool GetLocalMousePoint(Vector2 mousePosition, out Vector2 localPoint, out Vector2 relativePoint)
		{
			RectTransform rect = transform as RectTransform;

			var camera = GetCanvas().worldCamera;
			bool result = RectTransformUtility.RectangleContainsScreenPoint(rect, mousePosition, camera);

			RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, mousePosition, camera, out localPoint);

			localPoint = localPoint - rect.rect.min;
			relativePoint = localPoint / rect.rect.size;

			return result;
		}
		/// <summary>
		/// Reads the mouse directly instead of the input manager's primary position, and returns
		/// false when no mouse is present.
		/// </summary>
		public bool IsPointerInsideRect()
		{
			if (Mouse.current == null)
				return false;

			RectTransform rect = transform as RectTransform;
			Vector2 screen = Mouse.current.position.ReadValue();

			var camera = GetCanvas().worldCamera;
			return RectTransformUtility.RectangleContainsScreenPoint(rect, screen, camera);
		}
		/// <summary>
		/// Stretches the element over its parent's full rect with no margins. Afterwards sizeDelta
		/// is zero, so Size reports the rect size.
		/// </summary>
		public void FillParent()
		{
			// Retrieve the RectTransform component
			RectTransform rectTransform = transform as RectTransform;
			if (rectTransform == null)
				return;

			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.offsetMax = Vector2.zero;
		}
	}

	/// <summary>
	/// Groups a details drawer with its container and icon transforms; instances are held in
	/// IntegrateTooltip.
	/// </summary>
	public readonly struct IntegratedTooltip
	{
		public readonly IDetailsDrawer Drawer;
		public readonly IUITransform ContainerTransform;
		public readonly IUITransform IconTransform;

		public IntegratedTooltip(IDetailsDrawer drawer, IUITransform containerTransform, IUITransform iconTransform)
		{
			Drawer = drawer;
			ContainerTransform = containerTransform;
			IconTransform = iconTransform;
		}
	}
}
