/*
 * Builds up frost damage on a car and freezes it once enough lands within a short window.
 * ApplyEffect subscribes OnTakeFrostDamage to the controller's frost-damage event. Each hit adds
 * to CarProperties.totalDamageIce and restarts ResetFreezeTrigger, which after a quiet period
 * zeroes the tally, fires InvokeEndFrost and ends the effect. Reaching totalDamageTrigger
 * unsubscribes the handler and freezes the car. For offline and bot targets it also schedules
 * EndFreeze_Coroutine, which thaws the car and subscribes again. Coroutines run on the controller
 * components because a ScriptableObject cannot start them itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
[CreateAssetMenu(menuName = "StatusEffect/Frost", order = 1)]
public class FrostEffect : StatusEffect
{
    Coroutine resetCoroutine;
    [SerializeField]
    private GameObject iceCube;
    [SerializeField]
    private float timeResetFreezeTrigger = 1;
    [SerializeField]
    private float timeWarmAfterFreeze = 0.5F;
    [SerializeField]
    private int 
        totalDamageTrigger = 300;


    private Transform fxObject;

    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (pOnline != null)
        {
            pOnline.carEvent.OnTakeDamageFrostEvent += OnTakeFrostDamage;
        }
        else if (pOffline != null)
        {
            pOffline.carEvent.OnTakeDamageFrostEvent += OnTakeFrostDamage;
        }
        else if (pBot != null)
        {
            pBot.carEvent.OnTakeDamageFrostEvent += OnTakeFrostDamage;
        }
    }

    /// <summary>
    /// Replaces the base countdown with nothing, so timeRemaining never ends this effect; within
    /// this class EndEffect is reached only through ResetFreezeTrigger.
    /// </summary>
    public override void Update()
    {
    }

    /// <summary>
    /// Example with the default trigger of 300 and a 1 second reset window: hits of 120, 100 and
    /// 90, each arriving within a second of the last, bring the tally to 120, 220, then 310, which
    /// freezes the car. A gap longer than a second instead lets ResetFreezeTrigger zero the tally.
    /// Cars with immuneFrost add nothing.
    /// </summary>
    public void OnTakeFrostDamage(short _damage)
    {
        if (carPropTarget != null && !carPropTarget.immuneFrost)
        {
            carPropTarget.totalDamageIce += _damage;

            // Stopping and restarting the reset coroutine on every hit measures the quiet period
            // from the latest hit, not the first.
            if (resetCoroutine != null)
            {
                if (pOffline != null)
                {
                    pOffline.StopCoroutine(resetCoroutine);
                }
                else if (pOnline != null)
                {
                    pOnline.StopCoroutine(resetCoroutine);
                }
                else if (pBot != null)
                {
                    pBot.StopCoroutine(resetCoroutine);
                }
                resetCoroutine = null;
            }
            if (resetCoroutine == null)
            {

                if (pOffline != null)
                {
                    resetCoroutine = pOffline.StartCoroutine(ResetFreezeTrigger(carEventTarget, carPropTarget));
                }
                else if (pOnline != null)
                {
                    resetCoroutine = pOnline.StartCoroutine(ResetFreezeTrigger(carEventTarget, carPropTarget));
                }
                else if (pBot != null)
                {
                    resetCoroutine = pBot.StartCoroutine(ResetFreezeTrigger(carEventTarget, carPropTarget));
                }
            }

        }
        // The threshold check runs after the hit is added, so the hit that crosses it triggers the
        // freeze in the same call.
        if (carPropTarget != null && carPropTarget.totalDamageIce >= totalDamageTrigger)
        {
            // The pending reset is cancelled so it cannot zero the tally or end the effect while
            // the car is frozen.
            if (resetCoroutine != null)
            {

                if (pOffline != null)
                {
                    pOffline.StopCoroutine(resetCoroutine);
                }
                else if (pOnline != null)
                {
                    pOnline.StopCoroutine(resetCoroutine);
                }
                else if (pBot != null)
                {
                    pBot.StopCoroutine(resetCoroutine);
                }

                resetCoroutine = null;
            }

            // After this, further frost hits are ignored until EndFreeze_Coroutine subscribes
            // again; that coroutine is started only for offline and bot targets.
            carEventTarget.OnTakeDamageFrostEvent -= OnTakeFrostDamage;
            carPropTarget.totalDamageIce = 0;
            if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
            {
                RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
                carCont.rigid.isKinematic = true;
                // Offline targets are frozen locally in full: kinematic body, disabled input or AI
                // stun, ice effect and label.
                if (pOffline != null)
                {
                    if (target.CompareTag("Player"))
                    {
                        ManualSingletonMono<MainUI>.Instance.enabled = false;
                        if (pOffline.GetComponent<CarUserControl>() != null)
                        {
                            pOffline.GetComponent<CarUserControl>().enabled = false;
                        }
                    }
                    else
                    {
                        if (target.GetComponent<AIController>() != null)
                        {
                            target.GetComponent<AIController>().isStunned = true;
                        }
                    }
                    if (fxObject == null)
                    {
                        fxObject = PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn(iceCube);
                    }
                    fxObject.transform.position = target.transform.position;
                    fxObject.transform.rotation = Quaternion.Euler(new Vector3(270, 0, 0));
                    fxObject.gameObject.SetActive(true);

                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Freezed", target.GetComponent<CarProperties>().refColliders.transform, new Color(0f, 0f, 1f, 0f));
                }
                else
                {
                    if (pOnline != null)
                    {
                        // Online, only the local player's instance disables its own network input
                        // and sends CallCmdActiveFrost with its unetId and this effect's duration;
                        // other copies only get the kinematic body set above.
                        if (pOnline.isLocalPlayer)
                        {

                            pOnline.GetComponent<CarUserControlNetwork>().enabled = false;
                            pOnline.GetComponent<PlayerSkillCommands>().CallCmdActiveFrost(pOnline.unetId, duration);


                        }
                    }
                }




            }

            // Offline play and bots schedule the thaw here.
            if (pOffline != null)
            {
                pOffline.StartCoroutine(EndFreeze_Coroutine());
            }
            else if (pBot != null)
            {
                pBot.StartCoroutine(EndFreeze_Coroutine());
            }

        }
    }

    /// <summary>
    /// Waits the base duration, without the statusDuration bonus, then reverses the freeze; a car
    /// that died in the meantime stays kinematic.
    /// </summary>
    IEnumerator EndFreeze_Coroutine()
    {
        yield return new WaitForSeconds(duration);
        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            CarProperties carProp = target.GetComponent<CarProperties>();
            if (!carProp.IsDie)
            {
                carCont.rigid.isKinematic = false;
            }

            if (pOnline != null)
            {
                pOnline.GetComponent<CarUserControlNetwork>().enabled = true;
            }
            else if (pOffline != null)
            {
                if (pOffline.GetComponent<CarUserControl>() != null)
                {
                    pOffline.GetComponent<CarUserControl>().enabled = true;
                }
            }

            if (target.CompareTag("Player"))
            {
                ManualSingletonMono<MainUI>.Instance.enabled = true;
            }
            else
            {
                if (target.GetComponent<AIController>() != null)
                {
                    target.GetComponent<AIController>().isStunned = false;
                }
            }
            if (fxObject != null)
            {
                fxObject.gameObject.SetActive(false);
            }

            // Resubscribing through the controller's carEvent re-arms frost accumulation for the
            // next freeze.
            CarEventHandler eventTarget = null;
            if (pOnline != null)
            {
                eventTarget = pOnline.carEvent;
            }
            else if (pOffline != null)
            {
                eventTarget = pOffline.carEvent;
            }
            else if (pBot != null)
            {
                eventTarget = pBot.carEvent;
            }
            // With no controller set this subscription would need a non-null handler.
            eventTarget.OnTakeDamageFrostEvent += OnTakeFrostDamage;
        }
    }
    /// <summary>
    /// Takes the event handler and properties as arguments, so it acts on the car captured when the
    /// hit arrived. After timeResetFreezeTrigger seconds with no newer hit, it zeroes the tally,
    /// passes timeWarmAfterFreeze to InvokeEndFrost and ends this effect, which raises OnEndEffect.
    /// </summary>
    IEnumerator ResetFreezeTrigger(CarEventHandler carEvent, CarProperties carProps)
    {

        yield return new WaitForSeconds(timeResetFreezeTrigger);
        carProps.totalDamageIce = 0;
        carEvent.InvokeEndFrost(timeWarmAfterFreeze);
        EndEffect();


    }
}
