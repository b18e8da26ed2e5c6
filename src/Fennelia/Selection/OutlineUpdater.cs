/*
 * Each frame copies the provider's outline thickness into the global shader property
 * _SelectionOutlineThickness, whose property ID is looked up once and cached.
 */
using UnityEngine;
using Zenject;

namespace Fennelia.Selection
{
    public class OutlineUpdater : ITickable
    {
        private static readonly int SelectionOutlineThickness =
            Shader.PropertyToID("_SelectionOutlineThickness");

        private readonly IOutlineUpdaterProvider _provider;

        
        
        private OutlineUpdater(IOutlineUpdaterProvider provider)
        {
            _provider = provider;
        }


        public void Tick()
        {
            Shader.SetGlobalFloat(SelectionOutlineThickness, _provider.OutlineThickness);
        }
    }
}
