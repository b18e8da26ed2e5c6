/*
 * Spawns effect prefabs by id through the Zenject container and returns an Async that completes
 * once every spawned instance has completed. Each instance is recorded by whether it loops. A
 * non-looping record is dropped and completed when the instance raises OnComplete. A looping
 * record stays until a remove call or Dispose hides and completes it. Damage hits raised by
 * instances are forwarded as target ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;
using MoreMountains.Feedbacks;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Client.View.Effects
{
	public class SpecialEffectsManager : ISpecialEffectsManager
	{
		private DiContainer _container;
		private readonly ISpecialEffectsManifest _manifest;
		
		/// <summary>
		/// Looping records are found by id and target; non-looping records are found by the
		/// behaviour instance passed to the OnComplete callback.
		/// </summary>
		private List<Lookup> _loopingEffects = new List<Lookup>();
		private Dictionary<ISpecialEffectBehaviour, Lookup> _nonLoopingEffects = new Dictionary<ISpecialEffectBehaviour, Lookup>();
		
		public Action<int> OnSpecialEffectDamage { get; set; }
		public Action<ushort> OnSpecialEffectComplete { get; set; }

		/// <summary>
		/// A struct without its own Equals, so List.Remove matches a copy by comparing every field.
		/// </summary>
		private struct Lookup
		{
			public ushort SpecialEffectId;
			public ISpecialEffectBehaviour SpecialEffectBehaviour;
			public ISpecialEffectTarget Target;
			public Async CompletionHandler;

			public Lookup(ushort specialEffectId, ISpecialEffectTarget target, ISpecialEffectBehaviour behaviour, Async completionHandler)
			{
				SpecialEffectId = specialEffectId;
				Target = target;
				SpecialEffectBehaviour = behaviour;
				CompletionHandler = completionHandler;
			}
		}

		public SpecialEffectsManager(DiContainer container, ISpecialEffectsManifest manifest)
		{
			_manifest = manifest;
			_container = container;
		}

		public Async Apply(ushort specialEffectId, ISpecialEffectTarget target, bool isLookingRight)
		{
			var targetList = new List<ISpecialEffectTarget>(){ target };
			return Apply(specialEffectId, targetList, isLookingRight);
		}
		
		public Async Apply(ushort specialEffectId, Vector3 worldPos, bool isLookingRight)
		{
			var target = new WorldPositionSpecialEffectTarget(worldPos);
			return Apply(specialEffectId, target, isLookingRight);
		}
		
		public Async Apply(ushort specialEffectId, List<ISpecialEffectTarget> targets, bool isLookingRight)
		{
			// Ids 0 and 1 never spawn anything and complete at once, nor does an unknown id, for
			// which the manifest gives its second entry (id 1).
			ISpecialEffectBlueprint blueprint = _manifest.GetEffectBlueprint(specialEffectId);
			if (blueprint.Id == 0 || blueprint.Id == 1)
			{
				return Async.MakePrecompleted();
			}
			List<Async> asyncs = new List<Async>();
			// A prefab without an ISpecialEffectBehaviour, or a targeting mode other than the two
			// handled here, spawns nothing and leaves asyncs empty.
			if (blueprint.SpecialEffectBehaviourPrefab.GetComponent<ISpecialEffectBehaviour>() != null)
			{
				if (blueprint.EffectTargeting == EffectTargeting.OneEffectPerTarget)
				{
					// Example: three targets give three instances, each shown on its own target,
					// and three asyncs to wait for.
					foreach (var target in targets)
					{
						var instance = GetInstance(specialEffectId, target, blueprint);
						instance.Item1.Show(target, isLookingRight);
                        asyncs.Add(instance.Item2);
					}
				}

				if (blueprint.EffectTargeting == EffectTargeting.OneEffectPerBattleField)
				{
					// One instance is recorded against the first target but receives the whole
					// list; an empty list throws here.
					var instance = GetInstance(specialEffectId, targets[0], blueprint);
					instance.Item1.Show(targets, isLookingRight);
                    asyncs.Add(instance.Item2);
				}
			}

			Async completionAsync = new Async();
			// Each per-instance Async is completed only through CompleteLookup.
			Async.WaitMultiple(asyncs, () =>
			{
				completionAsync.Complete();
			});
			return completionAsync;
		}
		
		private (ISpecialEffectBehaviour, Async) GetInstance(ushort specialEffectId, ISpecialEffectTarget target , ISpecialEffectBlueprint blueprint)
		{
			// Handlers are attached before Show runs, so events raised during Show are caught.
			ISpecialEffectBehaviour specialEffectBehaviour = _container.InstantiatePrefabForComponent<ISpecialEffectBehaviour>(blueprint.SpecialEffectBehaviourPrefab);
			specialEffectBehaviour.OnDamage += HandleSpecialEffectDamageHit; 
			specialEffectBehaviour.OnComplete += HandleSpecialEffectComplete;
			
			var completionHandler = new Async();
			if (specialEffectBehaviour.IsLooping)
			{
				_loopingEffects.Add(new Lookup(specialEffectId, target ,specialEffectBehaviour, completionHandler));
			}
			else
			{
				_nonLoopingEffects.Add( specialEffectBehaviour, new Lookup(specialEffectId, target , specialEffectBehaviour, completionHandler));
			}
				
			return (specialEffectBehaviour, completionHandler);
		}

		/// <summary>
		/// Unsubscribes first so a behaviour reports at most once through these handlers. Looping
		/// behaviours report id 0 and keep their record. A non-looping record is removed and
		/// completed without Hide.
		/// </summary>
		private void HandleSpecialEffectComplete(ISpecialEffectBehaviour behaviour)
		{
			behaviour.OnDamage -= HandleSpecialEffectDamageHit; 
			behaviour.OnComplete -= HandleSpecialEffectComplete;
			
			OnSpecialEffectComplete?.Invoke(_nonLoopingEffects.ContainsKey(behaviour) ? _nonLoopingEffects[behaviour].SpecialEffectId : (ushort)0);

			if (_nonLoopingEffects.TryGetValue(behaviour, out Lookup lookup))
			{
				_nonLoopingEffects.Remove(behaviour);
				CompleteLookup(lookup, false);
			}
		}

		private void HandleSpecialEffectDamageHit(ISpecialEffectTarget target)
		{
			// Point-only and transform-only targets use -1 and are never reported.
			if (target.TargetId != -1)
			{
				OnSpecialEffectDamage.SafeInvoke(target.TargetId);
			}
		}

		public void RemoveLoopingEffect(ushort specialEffectType)
		{
			// FindAll returns a new list, so removing from _loopingEffects inside the loop is
			// allowed. Example: two looping entries with id 5 are both hidden and completed.
			if (_loopingEffects.Count(x => x.SpecialEffectId == specialEffectType) > 0)
			{
				foreach (var lookup in _loopingEffects.FindAll(x => x.SpecialEffectId == specialEffectType))
				{
					_loopingEffects.Remove(lookup);
					CompleteLookup(lookup, true);
				}
			}
		}
		
		public void RemoveLoopingEffect(ushort specialEffectType, ISpecialEffectTarget receiver)
		{
			// Removes only the first matching record per call, even when several match.
			int matchCount = _loopingEffects.Count(x => x.SpecialEffectId == specialEffectType && x.Target == receiver);
			if (matchCount > 0)
			{
				var lookup = _loopingEffects
					.First(x => x.SpecialEffectId == specialEffectType && x.Target == receiver);
				_loopingEffects.Remove(lookup);
				CompleteLookup(lookup, true);
			}
		}
		
		public void RemoveAllLoopingEffects(ISpecialEffectTarget receiver)
		{
			// ToList takes a snapshot so the loop can remove from the live list.
			foreach (var lookup in _loopingEffects.Where(x => x.Target == receiver).ToList())
			{
				_loopingEffects.Remove(lookup);
				CompleteLookup(lookup, true);
			}
		}

		/// <summary>
		/// Looping effects are hidden and completed. Non-looping effects are only completed, not
		/// hidden.
		/// </summary>
		public void Dispose()
		{
			foreach (var lookup in _loopingEffects)
			{
				CompleteLookup(lookup, true);
			}
			_loopingEffects.Clear();

			foreach (var lookup in _nonLoopingEffects)
			{
				CompleteLookup(lookup.Value, false);
			}
			_nonLoopingEffects.Clear();
		}

		private void CompleteLookup(Lookup lookup, bool hide)
		{
			if (hide)
			{
				lookup.SpecialEffectBehaviour.Hide();
			}

			// The guard keeps each handler from being completed twice, e.g. once by an event and
			// again by Dispose.
			if (!lookup.CompletionHandler.IsCompleted)
			{
				lookup.CompletionHandler.Complete();
			}
		}
	}
}
