/*
 * Damages a car over time once a burn effect is applied. ApplyEffect starts a coroutine on
 * whichever of pOnline or pOffline is set, unless the target car is using nitro. The coroutine
 * splits totalDamageBurning evenly over duration and switches on the car's burning particles and
 * flag. Each second it charges one share to the online player, bot or offline controller and shows
 * the number as HUD text. EndEffect stops that coroutine on the same owners and clears the flag
 * and particles.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class BurningEffect : StatusEffect
{
    private Coroutine burningCoroutine;
    private WaitForSeconds delay = new WaitForSeconds(1f);

    /// <summary>
    /// Whole burn damage to spread over duration; the skill that owns the effect sets it before the
    /// effect is applied.
    /// </summary>
    public short totalDamageBurning;

    public BurningEffect()
    {
    }

    public override void ApplyEffect()
    {
        base.ApplyEffect();
        // A car that is using nitro is not set on fire, though the base effect has still been
        // applied.
        if (carPropTarget != null && carPropTarget.isUsingNitro)
        {
            return;
        }
        if (pOnline != null)
        {
            burningCoroutine = pOnline.StartCoroutine(Burning_Coroutine());
        }
        else if (pOffline != null)
        {
            burningCoroutine = pOffline.StartCoroutine(Burning_Coroutine());
        }
    }

    public override void EndEffect()
    {
        base.EndEffect();
        if (burningCoroutine != null)
        {
            if (pOnline != null)
            {
                pOnline.StopCoroutine(burningCoroutine);
            }
            if (pOffline != null)
            {
                pOffline.StopCoroutine(burningCoroutine);
            }
            burningCoroutine = null;
        }
        if (target != null)
        {
            CarProperties carProperties = target.transform.root.GetComponent<CarProperties>();
            carProperties.isBurning = false;
            carProperties.particleBurning.SetActive(false);
        }
    }

    private IEnumerator Burning_Coroutine()
    {
        // The share per tick is the total divided by duration, e.g. 100 over a duration of 4 gives
        // 25; the cast to short drops any remainder.
        short _dmgSec = (short)(totalDamageBurning / duration); // damage/sec 
        var _dur = duration; //duration/sec
        if (target != null)
        {
            var carProp = target.transform.root.GetComponent<CarProperties>();
            carProp.particleBurning.SetActive(true);
            carProp.isBurning = true;
            while (_dur > 0)
            {
                if (pOnline != null)
                {
                    // For an online car, only the local player's instance adds the tick and
                    // records the owner as the last hitter.
                    if (pOnline.isLocalPlayer)
                    {
                        pOnline.TotalDamage += _dmgSec;
                        pOnline.LastHitNetId = ownerID;
                    }
                }
                else if(pBot != null)
                {
                    pBot.totalDamage+=_dmgSec;
                    pBot.lastHitId =ownerID;
                }
                else if (pOffline != null)
                {
                    // Offline cars are told apart by tag: a Player-tagged car is a
                    // PlayerController, any other an AIController.
                    if (pOffline.CompareTag("Player"))
                    {
                        ((PlayerController)pOffline).CurrentHP -= _dmgSec;
                    }
                    else
                    {
                        ((AIController)pOffline).CurrentHP -= _dmgSec;
                    }
                }
                // One tick per second, so a duration of 4 runs the loop four times.
                _dur--;
                ManualSingletonMono<SGHUDTextManager>.Instance.AddText("<sprite=4><color=#FF3203FF>" + _dmgSec + "</color>", 
                                                                       carProp.refColliders.transform);
                yield return delay;
            }
        }
    }
}
