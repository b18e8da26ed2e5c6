/*
 * Plays an MMFeedbacks effect that needs at least two targets: it is initialised, flipped and
 * placed from the first target, and a delayed damage hit is reported for the last. The feedbacks
 * play at the effect's position after placement, so placement must come first. Non-looping
 * instances start base-class coroutines that destroy the object and raise completion; looping
 * instances keep running until Hide stops the feedbacks.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{
	[RequireComponent(typeof(MMFeedbacks))]
	public class RangedSpecialEffectBehaviour : AbstractSpecialEffectBehaviour
	{
		[SerializeField] CharacterEffectNode _characterEffectNode = CharacterEffectNode.None;
		[SerializeField] MMFeedbacks _mmFeedbacks;
		[SerializeField] bool _parentUnderNode;
	
		public override void Show(List<ISpecialEffectTarget> targets, bool isFlipped)
		{
			// With fewer than two targets, nothing is initialised or played and no destroy or
			// completion coroutine is started.
			if (targets.Count < 2)
			{
				Debug.LogWarning("RangedSpecialEffectBehaviour received less than 2 targets. Wont play effect");
				return;
			}
			
			InitFeedbacks(targets.First());
			Flip(isFlipped, _flippables);
			SetParentAndPosition(targets.First());
			// Uses the world position that SetParentAndPosition has just set, so the feedbacks
			// start where the effect now sits.
			_mmFeedbacks.PlayFeedbacks(transform.position);

			if (_useDamageTrigger)
			{
				// The hit goes to the last target, e.g. the receiving end of a two-target list,
				// not the first target the effect is placed on.
				StartCoroutine(DelayOnHitRoutine(_damageTriggerDelay, targets.Last()));
			}

			if (!_isLooping)
			{
				StartCoroutine(DestroyRoutine(_destroyDelay));
				StartCoroutine(OnCompleteRoutine(_duration));
			}
		}

		/// <summary>
		/// Targets with a transform give the feedbacks the target's game object; position-only
		/// targets move the effect to their point and use the effect's own object.
		/// </summary>
		private void InitFeedbacks(ISpecialEffectTarget target)
		{
			if (target.WorldTransform != null)
			{
				_mmFeedbacks.Initialization(target.WorldTransform?.MonoTransform.gameObject);
			}
			else
			{
				transform.position = target.WorldPosition;
				_mmFeedbacks.Initialization(gameObject);
			}
		}
	
		/// <summary>
		/// Falls back to the default placement when no node is configured or the node lookup
		/// returns null. Afterwards each positioner child moves to its own node on the same target.
		/// </summary>
		private void SetParentAndPosition(ISpecialEffectTarget target)
		{
			if (_characterEffectNode == CharacterEffectNode.None)
			{
				SetDefaultParentAndPosition(target);
			}
			else
			{
				Transform effectTransform = GetNodeTransform(target, _characterEffectNode);
				if (effectTransform != null)
				{
					ParentOrPosition(effectTransform);
				}
				else
				{
					SetDefaultParentAndPosition(target);
				}
			}
			foreach (var characterEffectNodePositioner in _characterEffectNodePositioners)
			{
				Transform characterNodeTransform = GetNodeTransform(target, characterEffectNodePositioner.CharacterEffectNode);
				characterEffectNodePositioner.transform.position = characterNodeTransform.position;
			}
		}

		/// <summary>
		/// Prefers a child tagged "EffectNode" under the target, then the target's own transform. A
		/// position-only target gets only a world position and an error log when that point is the
		/// origin.
		/// </summary>
		private void SetDefaultParentAndPosition(ISpecialEffectTarget target)
		{
			if (target.WorldTransform != null)
			{
				Transform effectNodeInChildren = target.WorldTransform.MonoTransform.FindChildWithTag("EffectNode");
				if (effectNodeInChildren != null)
				{
					ParentOrPosition(effectNodeInChildren);
				}
				else
				{
					ParentOrPosition(target.WorldTransform.MonoTransform);
				}
			}
			else
			{
				transform.position = target.WorldPosition;
				if (target.WorldPosition == Vector3.zero)
				{
					Debug.LogError("Positioning effect at vector3.zero, this should probably have a better position");
				}
			}
		}

		/// <summary>
		/// When parenting, the effect is re-parented and then its transform is reset, so it follows
		/// later movement of the node. Otherwise it copies the node's world position once and stays
		/// put if the node moves.
		/// </summary>
		private void ParentOrPosition(Transform parent)
		{
			if (_parentUnderNode)
			{
				transform.SetParent(parent);
				transform.Reset();
			}
			else
			{
				transform.position = parent.position;
			}
		}

		public override void Hide()
		{
			// Feedbacks are stopped before the base hide runs.
			_mmFeedbacks.StopFeedbacks();
			base.Hide();
		}
	}
}
