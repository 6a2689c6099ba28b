/*
 * Flame trap that deals damage at fixed intervals to cars listed by the base trigger logic,
 * instead of applying status effects. Guard is drained before HP. Bot targets take priority: while
 * any bot is listed, network players take no damage that tick. On the network side only the local
 * player is damaged, through TotalDamage.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class FlameTrapElemental : BaseElemental {

	private float m_timeTakeDamage;
	[SerializeField] private float timeTakeDamage = 0.1f;
	[SerializeField] private short damage = 10;

	void Update ()
	{
		// The timer keeps falling while the zone is empty, so a car entering after a pause is hit
		// immediately, then every timeTakeDamage seconds, for example every 0.1 s.
		m_timeTakeDamage -= Time.deltaTime;
        if (listTriggerBot.Count > 0)
        {
            if (m_timeTakeDamage <= 0)
			{
				m_timeTakeDamage = timeTakeDamage;

                for (int i = 0; i < listTriggerBot.Count;i++)
				{
                    BaseController bCtrl = listTriggerBot[i];
					if(bCtrl == null)
					{
                        listTriggerBot.Remove(bCtrl);
					}
					else
					{
						if (bCtrl is AIController)
						{
							if((bCtrl as AIController).guard > 0)
							{
								(bCtrl as AIController).Guard  -= damage;
							}
							else
							{
								// When BotUnetManager exists, bot damage is accumulated in
								// totalDamage rather than applied directly to CurrentHP.
								if(BotUnetManager.Instance != null)
								{
									(bCtrl as AIController).totalDamage += damage;
								}
								else
								{
									(bCtrl as AIController).CurrentHP -= damage;
								}
							}
						}
						else
						{
							if(bCtrl.guard > 0)
							{
								(bCtrl as PlayerController).Guard  -= damage;
							}
							else
							{
								(bCtrl as PlayerController).CurrentHP -= damage;
							}
						}
					}
				}
			}
        }
        else if (listTriggerPNET.Count > 0)
        {
            if (m_timeTakeDamage <= 0)
            {
                m_timeTakeDamage = timeTakeDamage;

                for (int i = 0; i < listTriggerPNET.Count; i++)
                {
                    PlayerControllerNetwork pCtrl = listTriggerPNET[i];
					if(pCtrl == null)
					{
                        listTriggerPNET.Remove(pCtrl);
					}
					else if(pCtrl.isLocalPlayer)
					{
						if(pCtrl.guard > 0)
						{
							pCtrl.Guard  -= damage;
						}
						else
						{
							pCtrl.TotalDamage += damage;
						}
					}
                }
            }
        }
	}

    protected override void OnTriggerEnter(Collider col)
    {
        base.OnTriggerEnter(col);
    }

    protected override void OnTriggerExit(Collider col)
    {
        base.OnTriggerExit(col);
    }

	/// <summary>
	/// Left empty so entering cars skip the CarEventHandler notification; damage comes only from
	/// Update.
	/// </summary>
	public override void OnHitByElemental (GameObject go)
	{
	}
}
