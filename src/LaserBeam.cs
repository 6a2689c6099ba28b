/*
 * A beam that, once activated, damages every car its trigger has collected, nearest first, with a
 * smaller fraction of _kineticDamage for each farther rank, and hides itself after timeDestroy
 * seconds. OnTriggerEnter fills one of two lists: cars with a PlayerControllerNetwork at their
 * root go to listTriggerObjects, and other BaseController roots go to listTriggerObjects_Offline.
 * The coroutine ranks the offline list if it has entries and the networked list otherwise. The
 * takeFirstDamage flag splits contacts queued for that ranked pass from later arrivals, which
 * OnTriggerEnter damages at once at full strength.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LaserBeam : BaseProjectile
{
    #region Public properties
	
    #endregion

    #region Private properties
	
	/// <summary>
	/// Damage fraction per rank in distance order: index 0 is for the nearest target, and ranks
	/// past the end reuse the last entry. It needs at least one entry whenever a target is hit.
	/// </summary>
	[SerializeField]
	private float[] percentTakeDamage;
    /// <summary>
    /// False from activation until the ranked pass ends; while true, cars that enter the beam are
    /// damaged in OnTriggerEnter instead of being left for the ranked pass.
    /// </summary>
    private bool takeFirstDamage;
    /// <summary>
    /// Networked cars touched during this activation; the Contains check in OnTriggerEnter keeps
    /// each car in it only once.
    /// </summary>
    private List<PlayerControllerNetwork> listTriggerObjects = new List<PlayerControllerNetwork>();
	/// <summary>
	/// Non-networked controllers touched during this activation; when it has entries the damage
	/// pass uses it and ignores the networked list.
	/// </summary>
	private List<BaseController> listTriggerObjects_Offline = new List<BaseController>();
		
    #endregion

    #region Monobehaviour functions
    protected override void Awake()
    {
        base.Awake();
        // If no clip exists under this folder and fireSoundName, Resources.Load returns null and
        // fireSound stays null.
        fireSound = Resources.Load<AudioClip>("Audio/CarSFX/Motor/" + fireSoundName);
    }

    #endregion

    #region Custom functions
    /// <summary>
    /// Firing entry point. SetActive comes first because Unity cannot start a coroutine on an
    /// inactive object, and resetting takeFirstDamage queues new contacts for the ranked pass.
    /// </summary>
    public void ActiveLaser()
    {
        gameObject.SetActive(true);
        takeFirstDamage = false;

        CustomMusicController.instance.Play3DSFX(fireSound, trans.position, 0, false, CustomMusicController.VOLUME_SFX);
        StartCoroutine(ActiveLaser_Coroutine());
    }

    private IEnumerator ActiveLaser_Coroutine()
    {
        // Waits one frame, which gives trigger callbacks from the newly enabled collider a chance
        // to fill the lists before they are ranked.
        yield return null;

        if (listTriggerObjects_Offline.Count > 0)
        {
            // Sort the target by distance 
            for (int j = 0; j < listTriggerObjects_Offline.Count - 1; j++)
            {
                // Exchange sort: after pass j, index j holds the nearest remaining target.
                // Distances 9, 3, 5 become 3, 9, 5 after j=0, then 3, 5, 9 after j=1.
                for (int k = j + 1; k < listTriggerObjects_Offline.Count; k++)
                {
                    Vector3 posJ = listTriggerObjects_Offline[j].transform.position;
                    Vector3 posK = listTriggerObjects_Offline[k].transform.position;

                    float distanceJ = Vector3.Distance(posJ, trans.position);
                    float distanceK = Vector3.Distance(posK, trans.position);

                    if (distanceJ > distanceK)
                    {
                        BaseController tmpObject = listTriggerObjects_Offline[j];
                        listTriggerObjects_Offline[j] = listTriggerObjects_Offline[k];
                        listTriggerObjects_Offline[k] = tmpObject;
                    }
                }
            }

            for (int j = 0; j < listTriggerObjects_Offline.Count; j++)
            {
                BaseController targetObj = listTriggerObjects_Offline[j];
                if (targetObj == null)
                    continue;

                // With {1, 0.6, 0.3}, the fifth-nearest target (j=4) reuses the last entry and
                // takes 0.3.
                float percent = 1.0f;
                if (j >= percentTakeDamage.Length)
                {
                    percent = percentTakeDamage[percentTakeDamage.Length - 1];
                }
                else
                {
                    percent = percentTakeDamage[j];
                }

                // Dead cars keep their place in the ranking, so they still push later targets down
                // to lower fractions.
                if (!targetObj.carProps.IsDie)
                {
                    // The cast to short truncates: _kineticDamage 25 at fraction 0.5 removes 12
                    // HP.
                    if (targetObj is AIController)
                        (targetObj as AIController).CurrentHP -= (short)((float)_kineticDamage * percent);
                    else
                        (targetObj as PlayerController).CurrentHP -= (short)((float)_kineticDamage * percent);

                    if (collideBulletFx != null)
                    {
                        Transform ts = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
                        ts.position = targetObj.transform.position;
                    }
                    
                    // The text shows the float product (12.5 in the example above), not the
                    // truncated amount.
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(((float)_kineticDamage * percent).ToString(),
                        targetObj.carProps.refColliders.transform, Color.red);
                }
            }
        }
        else if (listTriggerObjects.Count > 0)
        {
            // Sort the target by distance 
            for (int j = 0; j < listTriggerObjects.Count - 1; j++)
            {
                for (int k = j + 1; k < listTriggerObjects.Count; k++)
                {
                    // Null entries are skipped in the comparison and left where they are.
                    if (listTriggerObjects[j] == null || listTriggerObjects[k] == null)
                        continue;

                    Vector3 posJ = listTriggerObjects[j].transform.position;
                    Vector3 posK = listTriggerObjects[k].transform.position;

                    float distanceJ = Vector3.Distance(posJ, trans.position);
                    float distanceK = Vector3.Distance(posK, trans.position);

                    if (distanceJ > distanceK)
                    {
                        PlayerControllerNetwork tmpObject = listTriggerObjects[j];
                        listTriggerObjects[j] = listTriggerObjects[k];
                        listTriggerObjects[k] = tmpObject;
                    }
                }
            }

            for (int j = 0; j < listTriggerObjects.Count; j++)
            {
                PlayerControllerNetwork targetObj = listTriggerObjects[j];
                // j still counts skipped entries, so a dead or missing car still uses up a rank.
                if (targetObj == null || targetObj.carProps.IsDie)
                    continue;

                float percent = 1.0f;
                if (j >= percentTakeDamage.Length)
                {
                    percent = percentTakeDamage[percentTakeDamage.Length - 1];
                }
                else
                {
                    percent = percentTakeDamage[j];
                }

                // Only the local player's own instance records the hit. It stores the shooter and
                // adds to TotalDamage rather than lowering HP.
                if (targetObj.isLocalPlayer)
                {
                    targetObj.LastHitNetId = ownerId;
                    targetObj.TotalDamage += (short)(_kineticDamage * percent);	// set for you kill
                }

                if (collideBulletFx != null)
                {
                    Transform ts = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
                    ts.position = targetObj.transform.position;
                }
                
                // Damage text appears only while the target's collider is enabled.
                if (targetObj.carProps.refColliders.enabled)
                ManualSingletonMono<SGHUDTextManager>.Instance.AddText(((float)_kineticDamage * percent).ToString(),
                    targetObj.carProps.refColliders.transform, Color.red);
            }
        }

        // From this point on, cars entering the beam take full _kineticDamage at once, with no
        // distance rank.
        takeFirstDamage = true;

        yield return new WaitForSeconds(timeDestroy);

        // The lists are cleared only here, so a car that leaves and re-enters while the beam is up
        // is counted once.
        listTriggerObjects.Clear();
		listTriggerObjects_Offline.Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each contact is judged by the object at its collider's root, and a PlayerControllerNetwork
    /// there takes precedence over a BaseController.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            PlayerControllerNetwork targetObj = col.transform.root.GetComponent<PlayerControllerNetwork>();
            if (targetObj == null || targetObj.carProps.IsDie)
                return;

            bool isAlly = isAllyProjectile();

            // A networked car is queued only if its root is tagged Player, it is not allied with
            // the shooter, the projectile is not this client's own and the car is not listed yet.
            if (col.transform.root.CompareTag("Player") && !isAlly && !isPlayerMeProjectile()
                    && !listTriggerObjects.Contains(targetObj) && !targetObj.carProps.IsDie)
            {
                listTriggerObjects.Add(targetObj);

                // Before the ranked pass the car is only queued; after it, the car's own client
                // records the full hit at once.
                if (takeFirstDamage && targetObj.isLocalPlayer)
                {
                    targetObj.LastHitNetId = ownerId;
                    targetObj.TotalDamage += (short)(_kineticDamage);	// set for you kill

                    if (collideBulletFx != null)
                    {
                        Transform ts = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
                        ts.position = targetObj.transform.position;
                    }
					
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_kineticDamage.ToString(),
					    targetObj.carProps.refColliders.transform, Color.red);
                }
            }
        }
        else if (col.transform.root.GetComponent<BaseController>() != null)
        {
            BaseController targetObj = col.transform.root.GetComponent<BaseController>();
			// The only exclusion here is by owner id, so the shooter is never hit by its own beam.
			if (ownerId != targetObj.id && !listTriggerObjects_Offline.Contains(targetObj) && !targetObj.carProps.IsDie)
			{
				listTriggerObjects_Offline.Add(targetObj);
				if (takeFirstDamage)
				{
					if (targetObj is AIController)
					{
						// When BotUnetManager exists, a bot's damage accumulates in totalDamage
						// with lastHitId instead of being taken from CurrentHP.
						if (BotUnetManager.Instance != null)
						{
					        (targetObj as AIController).lastHitId = ownerId;
							(targetObj as AIController).totalDamage += _kineticDamage;
						}
						else
					        (targetObj as AIController).CurrentHP -= _kineticDamage;
					}
					else
					    (targetObj as PlayerController).CurrentHP -= _kineticDamage;
					
					if (collideBulletFx != null)
					{
						Transform ts = PathologicalGames.PoolManager.Pools[DefinedPoolName.COLLIDE_HIT].Spawn(collideBulletFx.name);
						ts.position = targetObj.transform.position;
					}
					ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_kineticDamage.ToString(),
						targetObj.carProps.refColliders.transform, Color.red);
				}
			}
        }
    }
    #endregion
}
