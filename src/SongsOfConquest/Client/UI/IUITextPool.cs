/*
 * A Zenject pool of IUIText that lists all, active and inactive items separately; IUITransformPool
 * has the same shape for IUITransform.
 */
using System.Collections.Generic;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    public interface IUITextPool : IMemoryPool<IUIText>, IDespawnableMemoryPool<IUIText>
    {
        IList<IUIText> AllItems { get; }
        IList<IUIText> ActiveItems { get; }
        IList<IUIText> InactiveItems { get; }
    }
}
