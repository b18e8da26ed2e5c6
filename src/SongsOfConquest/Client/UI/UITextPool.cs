using System.Collections.Generic;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    /// <summary>
    /// Zenject pool that mirrors its own state into three lists so callers can enumerate items;
    /// every created item sits in AllItems and in exactly one of ActiveItems or InactiveItems.
    /// </summary>
    public class UITextPool : MemoryPool<IUIText>, IUITextPool
    {
        public IList<IUIText> AllItems { get { return _allItems; } }
        public IList<IUIText> ActiveItems { get { return _activeItems; } }
        public IList<IUIText> InactiveItems { get { return _inactiveItems; } }

        private List<IUIText> _allItems = new List<IUIText>();
        private List<IUIText> _activeItems = new List<IUIText>();
        private List<IUIText> _inactiveItems = new List<IUIText>();

        protected override void OnCreated(IUIText item)
        {
            // New items start hidden and inactive until spawned.
            item.Active = false;
            _allItems.Add(item);
            _inactiveItems.Add(item);
        }

        protected override void OnSpawned(IUIText item)
        {
            item.Active = true;
            _activeItems.Add(item);
            _inactiveItems.Remove(item);
        }
        
        protected override void OnDespawned(IUIText item)
        {
            item.Active = false;
            _activeItems.Remove(item);
            _inactiveItems.Add(item);
        }
    }
}
