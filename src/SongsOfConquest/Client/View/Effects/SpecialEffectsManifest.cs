/*
 * Looks up special effect blueprints by id and strips names for enum generation. A missing id logs
 * an error and falls back to the second stored entry, which throws when fewer than two are stored.
 */
using System.Linq;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Client.View.Effects
{	
	[CreateAssetMenu(fileName = "SpecialEffectsManifest", menuName = "Commanders/Special Effects/Special Effects Manifest")]
	public class SpecialEffectsManifest : AbstractManifest<SpecialEffectBlueprint>, ISpecialEffectsManifest
	{
		/// <summary>
		/// Declared with new, this hides the base method of the same name and is the one bound to
		/// ISpecialEffectsManifest.
		/// </summary>
		public new ISpecialEffectBlueprint GetEffectBlueprint(ushort id)
		{
			var blueprint =  _objects.FirstOrDefault(x => x.Id == id);
			if (blueprint == null)
			{
				Debug.LogError("Effect manifest doesn't contain id " + id + " will replace with ID 1");
				return _objects.ElementAt(1);
			}
			return blueprint;
		}
		
		protected override string StripNameForEnum(string enumName)
		{
			// Example: "HealSpecialEffectBlueprint" becomes "Heal". Every occurrence of each word
			// is removed.
			return enumName.Replace("Blueprint", string.Empty).Replace("Special", string.Empty).Replace("Effect", string.Empty);
		}
	}
}
