/*
 * Wraps a GameObject's transform behind ITransform. Most accessors check this != null, which uses
 * Unity's overloaded equality. On a destroyed component, getters then return defaults such as zero
 * vectors, identity rotations, "destroyed" or false, and setters do nothing. Awake calls the
 * virtual Init for subclasses, and OnDestroy raises OnWasDestroyed before calling the virtual
 * Dispose.
 */
using UnityEngine;
using SongsOfConquest.Client.InputManagement;
using SongsOfConquest.Client.Menu;
using SongsOfConquest.Client.Menu.Tooltip;
using System;

namespace SongsOfConquest.Client.UI
{
	public class UnityTransform : MonoBehaviour, ITransform
	{
		ITransform _parent;
		/// <summary>
		/// Awake is private, so subclasses hook setup through Init, which runs once when the object
		/// first becomes active.
		/// </summary>
		private void Awake()
		{
			Init();
		}

		protected virtual void Init()
		{

		}

		#region Transforms
		public Transform MonoTransform => this != null ? transform : null;

		#endregion

		public Action OnWasDestroyed { get; set; } = null;

		public Action<Vector2Int> OnTransformClicked { get; set; } = null;

		public bool Active
		{
			get => (this != null && gameObject != null) ? gameObject.activeSelf : false;
			set
			{
				if (this != null && gameObject != null)
				{
					gameObject.SetActive(value);
				}
			}
		}
		public string Name
		{
			get => (this != null && gameObject != null) ? gameObject.name : "destroyed";
			set
			{
				if (this != null && gameObject != null)
				{
					gameObject.name = value;
				}
			}
		}

		public Vector3 LocalPosition          { get => (this != null && transform!=null) ? transform.localPosition : Vector3.zero   ;  set { if (this!=null && transform!=null)transform.localPosition = value; } }
		public Vector3 Position               { get => (this != null && transform != null) ? transform.position : Vector3.zero        ;  set { if (this != null && transform != null)transform.position = value; } }
		/// <summary>
		/// Means sizeDelta for UI objects and localScale for everything else. In the RectTransform
		/// case z reads as 0 and is dropped on write.
		/// </summary>
		public Vector3 Size                   { get => (Vector3?)(transform as RectTransform  ) ?.sizeDelta ??  ((this != null && transform != null)?transform.localScale : Vector3.one);
																										set { if ((transform as RectTransform) != null) ( transform as RectTransform ).sizeDelta = value; else if (this != null && transform != null)transform.localScale = value; } }
		public Vector3 Scale                  { get => (this != null && transform != null) ? transform.localScale : Vector3.one   ;  set { if (this!=null && transform!=null)transform.localScale = value;    } }
		public Quaternion Rotation            { get => (this != null && transform != null) ? transform.rotation : Quaternion.identity   ; set { if (this != null && transform != null)transform.rotation = value; } }
		public Quaternion LocalRotation       { get => (this != null && transform != null) ? transform.localRotation : Quaternion.identity   ; set { if (this != null && transform != null)transform.localRotation = value; } }

		public void Destroy() { if (this != null && gameObject!=null) GameObject.Destroy(gameObject); }
		public Vector3 Forward => (this != null && transform != null) ? transform.forward : Vector3.forward;

		/// <summary>
		/// With onlyDestroyActive, inactive children are kept. Destroy is deferred, so iterating
		/// the children while destroying them is fine.
		/// </summary>
		public void DestroyAllChildren(bool onlyDestroyActive = false) {
			if (this != null && transform != null)
			{
				foreach (Transform child in transform)
				{
					if (!onlyDestroyActive || child.gameObject.activeSelf)
					{
						GameObject.Destroy(child.gameObject);

					}
				}
			}
		}

		public int ChildCount => (this != null && transform != null) ? transform.childCount : 0;

		/// <summary>
		/// With includeChildren, GetComponentsInChildren also covers this object but skips inactive
		/// children. Without it, only Recolor components on this object are updated.
		/// </summary>
		public void Recolor(ColorCollection collection, bool includeChildren = true)
		{
			if (includeChildren)
			{
				Recolor[] recolors = gameObject.GetComponentsInChildren<Recolor>();
				foreach (var recolor in recolors)
				{
					recolor.SetColors(collection);
				}
				return;
			}

			Recolor[] recolorsNoChildren = gameObject.GetComponents<Recolor>();
			foreach (var recolor in recolorsNoChildren)
			{
				recolor.SetColors(collection);
			}
		}

		public void Recolor (Color primary, Color secondary, Color tertiary, bool includeChildren = true)
		{
			if (includeChildren)
			{
				Recolor[] recolors = gameObject.GetComponentsInChildren<Recolor>();
				foreach (var recolor in recolors)
				{
					recolor.SetColors( primary, secondary, tertiary );
				}
				return;
			}

			Recolor[] recolorsNoChildren = gameObject.GetComponents<Recolor>();
			foreach (var recolor in recolorsNoChildren)
			{
				recolor.SetColors(primary, secondary, tertiary);
			}
		}

		public void MakeLastSibling() { if (this != null && transform != null) transform.SetAsLastSibling(); }
		public void MakeFirstSibling() { if (this != null && transform != null) transform.SetAsFirstSibling(); }

		public void SetSiblingIndex(int index) { if (this != null && transform != null) transform.SetSiblingIndex(index); }


		#region ITransform
		/// <summary>
		/// Cached after the first lookup. The setter requires a UnityTransform or null, and resets
		/// local scale to one. SetParent keeps world scale by adjusting local scale, which the
		/// reset undoes.
		/// </summary>
		public new ITransform Parent
		{
			get
			{
				if (_parent == null)
				{
					_parent = transform.parent.GetComponent<ITransform>();
				}
				return _parent;
			}

			set
			{
				_parent = value;
				transform.SetParent(value != null ? (value as UnityTransform).transform : null);
				transform.localScale = Vector3.one; // Reset scaling
			}
		}

		/// <summary>
		/// Clones the whole GameObject, children included, under the parent's transform or at the
		/// scene root. It returns the clone's first ITransform component, which can be a subclass
		/// such as UITransform.
		/// </summary>
		public new ITransform Instantiate(ITransform parent = null)
		{
			GameObject clone = GameObject.Instantiate(gameObject, parent != null ? parent.MonoTransform : null);
			return clone.GetComponent<ITransform>();
		}
	

		/// <summary>
		/// Destroy callbacks run before Dispose, so subscribers still see the object before its
		/// cleanup.
		/// </summary>
		private void OnDestroy()
		{
			OnWasDestroyed.SafeInvoke();
			Dispose();
		}

		public virtual void Dispose()
		{
		}	
		#endregion
	}
}
