/*
 * Asset that pairs a special effect prefab with a targeting mode, which the manager reads to
 * choose how many instances to spawn and which targets each gets.
 */
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
    [CreateAssetMenu(fileName = "SpecialEffectBlueprint", menuName = "Commanders/Special Effects/Special Effect Blueprint")]
    public class SpecialEffectBlueprint : ManifestableObject, ISpecialEffectBlueprint
    {
        [SerializeField] AbstractSpecialEffectBehaviour _specialEffectPrefab;
        [SerializeField] EffectTargeting _effectTargeting;
        
        public AbstractSpecialEffectBehaviour SpecialEffectBehaviourPrefab => _specialEffectPrefab;
        /// <summary>
        /// Returns the asset's Unity object name.
        /// </summary>
        public string Name => name;
        public EffectTargeting EffectTargeting => _effectTargeting;
    }
}
