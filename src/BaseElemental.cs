/*
 * Trigger zone that tracks which cars are inside it and notifies them when they enter. Awake
 * clones every configured status effect into listEffectInstance, and the first clone's ownerID
 * marks the car that owns the zone. Entering bots and network players go into separate lists with
 * no duplicates, and OnTriggerExit removes them again. Subclasses read those lists or override
 * OnHitByElemental to apply their effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseElemental : MonoBehaviour, IDamageableByElemental {

	[SerializeField] protected int idEffect;
	[HideInInspector] public List<StatusEffect> listEffectInstance;
	[SerializeField] protected List<StatusEffect> statusEffect;

    protected List<PlayerControllerNetwork> listTriggerPNET = new List<PlayerControllerNetwork>();
    protected List<BaseController> listTriggerBot = new List<BaseController>();

	void Awake ()
	{
		// Each zone works on its own clones, so changing an instance, such as its ownerID, leaves
		// the shared prefab untouched.
		listEffectInstance = new List<StatusEffect>();
		for (int i = 0; i < statusEffect.Count; i++) 
		{
			StatusEffect temp = Instantiate(statusEffect[i]) as StatusEffect;

			listEffectInstance.Add(temp);
		}
	}

    protected virtual void OnTriggerEnter(Collider col)
    {
        if (col.transform.root.GetComponent<BaseController>()!=null)
        {
            BaseController ctrl = col.transform.root.GetComponent<BaseController>();
            // The owning bot is ignored entirely: it is not listed and OnHitByElemental is not
            // called for it.
            if (listEffectInstance.Count>0 && listEffectInstance[0].ownerID == ctrl.id)
            {
                return;
            }
			if(!listTriggerBot.Contains(ctrl))
			{
				listTriggerBot.Add(ctrl);
			}
        }
        else if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            PlayerControllerNetwork ctrl = col.transform.root.GetComponent<PlayerControllerNetwork>();
			bool isAlly = false;
			// if ally car landmines
			if(listEffectInstance.Count > 0)
			{
				// If the owner is a network player tagged Ally, every network player entering is
				// skipped, not only the owner.
				if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(listEffectInstance[0].ownerID) && Singleton<SGPlayersManager>.Instance.unetPlayers[listEffectInstance[0].ownerID].pNet.CompareTag("Ally"))
				{
					isAlly = true;
				}
			}

			if(listEffectInstance.Count > 0)
			{
				if (listEffectInstance[0].ownerID == ctrl.unetId || isAlly)
				{
					return;
				}
			}
			if(!listTriggerPNET.Contains(ctrl))
			{
				listTriggerPNET.Add(ctrl);
			}
        }

        // This call is also reached for colliders whose root has neither controller, so it must
        // cope with arbitrary objects.
        OnHitByElemental(col.transform.root.gameObject);
    }

    protected virtual void OnTriggerExit(Collider col)
    {
        if (col.transform.root.GetComponent<BaseController>() != null)
        {
            BaseController ctrl = col.transform.root.GetComponent<BaseController>();
            if (listTriggerBot.Contains(ctrl))
            {
                listTriggerBot.Remove(ctrl);
            }
        }
        else if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            PlayerControllerNetwork ctrl = col.transform.root.GetComponent<PlayerControllerNetwork>();
            if (listTriggerPNET.Contains(ctrl))
            {
                listTriggerPNET.Remove(ctrl);
            }
        }
    }

	public virtual void OnHitByElemental(GameObject go)
	{
		if(go.GetComponent<CarEventHandler>() != null)
		{
			go.GetComponent<CarEventHandler>().InvokeHitByElemental(this);
		}
	}
}
