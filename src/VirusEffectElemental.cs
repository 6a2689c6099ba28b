/*
 * Elemental zone that, after notifying the car's event handler, adds a fresh VirusEffect clone of
 * each configured effect to any car with CarProperties.
 */
using UnityEngine;

public class VirusEffectElemental : BaseElemental {

	public override void OnHitByElemental (GameObject go)
	{
		base.OnHitByElemental (go);

		if(go.GetComponent<CarProperties>() != null)
		{
			if(listEffectInstance != null)
			{
				for (int i = 0; i < listEffectInstance.Count; i++) 
				{
					VirusEffect temp = Instantiate(listEffectInstance[i]) as VirusEffect;
					go.GetComponent<CarProperties>().statusEffectManager.AddEffect(temp,go);
				}
			}
		}
	}
}
