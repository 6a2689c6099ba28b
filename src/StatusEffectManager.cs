/*
 * Tracks active status effects in a dictionary keyed by effect id, so one instance exists per id.
 * The first add sets the target, subscribes to the effect's end event, applies it and stores it. A
 * later add with the same id reapplies onto the stored instance. When an effect ends, RemoveEffect
 * drops it and unsubscribes. Player-tagged owners also get UI icons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StatusEffectManager : ScriptableObject
{
	public Dictionary<int, StatusEffect> dictEffects = new Dictionary<int, StatusEffect>();

	public void AddEffect(StatusEffect _effect, GameObject owner)
	{
		if (_effect == null)
			return;

		if (!dictEffects.ContainsKey(_effect.id))
		{
			_effect.Target = owner;
			_effect.OnEndEffect += RemoveEffect;
			_effect.ApplyEffect();
			dictEffects.Add(_effect.id, _effect);

			// An effectId of 0 shows no icon.
			if (_effect.effectId != 0 && owner.CompareTag("Player"))
			{
				ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(_effect.effectId);
			}

			_effect.onPlaying = true;
		}
		else
		{
			dictEffects[_effect.id].ReapplyEffect(_effect);

			if (_effect.effectId != 0 && owner.CompareTag("Player"))
			{
				ManualSingletonMono<EffectIcon>.Instance.ReapplyEffectIcon(_effect.effectId);
			}
		}

	}

	// Update is called once per frame
	public void Update()
	{
		for (int i = 0; i < dictEffects.Count; i++)
		{
			dictEffects.ElementAt(i).Value.Update();
		}
	}

	void RemoveEffect(StatusEffect _effect)
	{
		dictEffects.Remove(_effect.id);
		_effect.OnEndEffect -= RemoveEffect;
		_effect.onPlaying = false;

		// ScriptableObject.Destroy releases the instance only when endDestroy is set.
		if (_effect.endDestroy)
			Destroy(_effect);
	}
}
