/*
 * Pools IUITransform instances through Zenject's MemoryPool. The create, spawn and despawn
 * callbacks are mirrored into public lists, and each item's Active flag is toggled so only spawned
 * items are visible.
 */
using Zenject;
using System.Collections.Generic;

namespace SongsOfConquest.Client.UI
{
	/// <summary>
	/// Each item is in AllItems and in exactly one of ActiveItems or InactiveItems, following
	/// the pool callbacks.
	/// </summary>
	public class UITransformPool : MemoryPool<IUITransform>, IUITransformPool
	{
		private readonly List<IUITransform> _allItems          = new List<IUITransform>();
		private readonly List<IUITransform> _activeItems       = new List<IUITransform>();
		private readonly List<IUITransform> _inactiveItems     = new List<IUITransform>();

		public IList<IUITransform> AllItems            => _allItems;
		public IList<IUITransform> ActiveItems         => _activeItems;
		public IList<IUITransform> InactiveItems       => _inactiveItems;

		protected override void OnCreated( IUITransform item )
		{
			// Newly created items start hidden until the pool spawns them.
			item.Active = false;

			_allItems      .Add    ( item );
			_inactiveItems .Add    ( item );
		}

		protected override void OnSpawned( IUITransform item )
		{
			item.Active = true;

			_activeItems   . Add    ( item );
			// Remove searches the list linearly, so the cost grows with the number of inactive
			// items.
			_inactiveItems . Remove ( item );
		}

		protected override void OnDespawned( IUITransform item )
		{
			item.Active = false;

			_activeItems   . Remove ( item );
			_inactiveItems . Add    ( item );
		}
	}
}
