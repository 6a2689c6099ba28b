/*
 * Elemental zone that, after notifying the car's event handler, gives each car with CarProperties
 * its own fresh copy of every status effect, marked endDestroy.
 */
using UnityEngine;

public class StatusEffectElemental : BaseElemental {

	public override void OnHitByElemental (GameObject go)
	{
		base.OnHitByElemental (go);

		if(go.GetComponent<CarProperties>() != null)
		{
			if(listEffectInstance != null)
			{
				for (int i = 0; i < listEffectInstance.Count; i++) 
				{
					StatusEffect temp = Instantiate(listEffectInstance[i]) as StatusEffect;
					temp.endDestroy = true;
					go.GetComponent<CarProperties>().statusEffectManager.AddEffect(temp,go);
				}
			}
		}
	}
}
