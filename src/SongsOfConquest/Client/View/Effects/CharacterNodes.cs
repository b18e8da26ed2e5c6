/*
 * Exposes named attachment points on a character, which effects position against through
 * GetNodeTransform. Each getter returns its assigned transform. If the field is unassigned or its
 * object destroyed, Unity's null check fails and the getter returns this component's own transform
 * instead, so a caller never receives null from these getters.
 */
using UnityEngine;


namespace SongsOfConquest.Client.View.Effects
{
    public class CharacterNodes : MonoBehaviour, ICharacterNodes
    {
        [SerializeField] private Transform _headNode;
        [SerializeField] private Transform _feetNode;
        /// <summary>
        /// No CharacterEffectNode value maps here; it is reachable only through DialogueNode.
        /// </summary>
        [SerializeField] private Transform _dialogueNode;
        /// <summary>
        /// Exposed as MeleeWeaponImpactNode, which the WeaponImpactPosition node value selects.
        /// </summary>
        [SerializeField] private Transform _meleeImpactNode;
        /// <summary>
        /// Exposed as RangedWeaponLaunchNode, which RangedWeaponLaunchPosition selects.
        /// </summary>
        [SerializeField] private Transform _rangedAttackLaunchNode;
        [SerializeField] private Transform _receiveDamageNode;
        [SerializeField] private Transform _idleChestNode;
        
        public Transform HeadNode
        {
            get
            {
                if (_headNode != null)
                {
                    return _headNode;
                }
                // With this fallback, an effect whose node is unset appears at this component's
                // position instead of failing to find a node.
                return transform;
            }
        }

        public Transform FeetNode
        {
            get
            {
                if (_feetNode != null)
                {
                    return _feetNode;
                }
                return transform;
            }
        }

        public Transform DialogueNode
        {
            get
            {
                if (_dialogueNode != null)
                {
                    return _dialogueNode;
                }
                return transform;
            }
        }

        public Transform MeleeWeaponImpactNode
        {
            get
            {
                if (_meleeImpactNode != null)
                {
                    return _meleeImpactNode;
                }
                return transform;
            }
        }

        public Transform RangedWeaponLaunchNode
        {
            get
            {
                if (_rangedAttackLaunchNode != null)
                {
                    return _rangedAttackLaunchNode;
                }
                return transform;
            }
        }

        public Transform ReceiveDamageNode
        {
            get
            {
                if (_receiveDamageNode != null)
                {
                    return _receiveDamageNode;
                }
                return transform;
            }
        }

        public Transform IdleChestNode
        {
            get
            {
                if (_idleChestNode != null)
                {
                    return _idleChestNode;
                }
                return transform;
            }
        }
    }
}
