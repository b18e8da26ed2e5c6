/*
 * Marks a child transform that an effect moves onto the named character node.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class CharacterEffectNodePositioner : MonoBehaviour
    {
        public AbstractSpecialEffectBehaviour.CharacterEffectNode CharacterEffectNode;
    }
}
