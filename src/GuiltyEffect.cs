/*
 * Marks a car as guilty and damages it at a fixed interval until the effect ends or the car that
 * applied it dies. ApplyEffect finds the owner by ownerID, subscribes to its death event, tags the
 * target's nickname and starts Guilty_Coroutine on the online or offline controller. The coroutine
 * keeps ticking while isGuilty is set and the target is alive. EndEffect clears isGuilty, drops
 * the owner subscription and restores the nickname.
 */
using UnityEngine;
using System.Collections;


public class GuiltyEffect : StatusEffect
{
    public short fixedDamage = 20;
    public float xDamageBySpeed = 2;
    public float intervalTime = 0.5F;
    [HideInInspector]
    public float extraBuffItem;
    public float extraDmg
    {
        get;
        set;
    }
    /// <summary>
    /// Loop flag for Guilty_Coroutine; EndEffect clears it to stop the ticks.
    /// </summary>
    private bool isGuilty;
    private GameObject laserFx;
    /// <summary>
    /// The owner's event handler, kept so the death subscription can be removed before
    /// resubscribing or when the effect ends.
    /// </summary>
    private CarEventHandler ownerEvents;
    public override void ApplyEffect()
    {
        base.ApplyEffect();
        // Removes any earlier owner subscription first, so applying again leaves no handler on a
        // previous owner.
        UnsubscribeOwnerDie();
        BaseController owner = null;
        if (pOffline != null)
        {
            // Offline, the owner is looked up first among spawned enemies and then compared with
            // the player; with no match, no death subscription is made.
            owner = ManualSingletonMono<SpawnManager>.Instance.listEnemyInScene.Find(r => r.id == ownerID);
            if (owner != null)
            {
                ownerEvents = owner.GetComponent<CarEventHandler>();
                ownerEvents.OnDieEvent += HandleOnOwnerDieEvent;
            }
            else
            {
                if (ManualSingletonMono<SpawnManager>.Instance.player.id == ownerID)
                {
                    ownerEvents = ManualSingletonMono<SpawnManager>.Instance.player.GetComponent<CarEventHandler>();
                    ownerEvents.OnDieEvent += HandleOnOwnerDieEvent;
                }
            }
        }
        else if (pOnline != null)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(ownerID))
            {
                ownerEvents = Singleton<SGPlayersManager>.Instance.unetPlayers[ownerID].pNet.GetComponent<CarEventHandler>();
                ownerEvents.OnDieEvent += HandleOnOwnerDieEvent;
            }

        }

        CarProperties props = target.GetComponent<CarProperties>();
        if (props.nicknameTrans != null)
        {
            // Appends a red rich-text "-GUILTY" suffix to the displayed nickname; EndEffect writes
            // back the plain nickname.
            props.nicknameTrans.GetComponent<UnityEngine.UI.Text>().text = props.nickname + "<color=#ff0000>-GUILTY</color>";
        }
        if (pOnline != null)
        {
            pOnline.GetComponent<MonoBehaviour>().StartCoroutine(Guilty_Coroutine());
        }
        else if (pOffline != null)
        {
            pOffline.GetComponent<MonoBehaviour>().StartCoroutine(Guilty_Coroutine());
        }
        if (target.CompareTag("Player"))
        {
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectId);
        }
        if (laserFx == null)
        {
            // The laser prefab is loaded from Resources and instantiated once, then reused on
            // every tick.
            laserFx = Instantiate(Resources.Load("Prefabs/Effects/Police_laser")) as GameObject;
        }
    }
    public override void EndEffect()
    {
        base.EndEffect();
        UnsubscribeOwnerDie();
        isGuilty = false;
        if (target != null && target.GetComponent<CarProperties>() != null)
        {
            CarProperties props = target.GetComponent<CarProperties>();
            if (props.nicknameTrans != null)
            {
                props.nicknameTrans.GetComponent<UnityEngine.UI.Text>().text = props.nickname;
            }
        }


    }
    public override void ReapplyEffect(StatusEffect effect)
    {
        base.ReapplyEffect(effect);
        // Restarts the countdown from this effect's own duration and takes the newer application's
        // owner and item buff; the owner death subscription made in ApplyEffect stays as it was.
        timeRemaining = duration;
        ownerID = effect.ownerID;
        if (effect is GuiltyEffect)
        {
            extraBuffItem = (effect as GuiltyEffect).extraBuffItem;
        }
    }
    IEnumerator Guilty_Coroutine()
    {
        isGuilty = true;
        var _dmgSec = fixedDamage;
        var carController = target.GetComponent<RCCCarControllerV2>();
        var carProps = target.GetComponent<CarProperties>();
        var delay = new WaitForSeconds(intervalTime);
        // The condition is tested before each wait, so if EndEffect runs during a wait, that tick
        // still deals its damage once before the loop exits.
        while (isGuilty && !carProps.IsDie)
        {
            yield return delay;
            // Example with defaults: at speed 40 the base is 20 + 40 × 2 = 100; with extraBuffItem
            // + extraDmg at 0.5 the tick becomes 100 + 50 = 150, which the next line clamps to
            // 0..9999.
            short _dmg = (short)(fixedDamage + carController.speed * xDamageBySpeed);
            _dmgSec = (short)(_dmg + (_dmg * (extraBuffItem + extraDmg)));
            _dmgSec = (short)Mathf.Clamp(_dmgSec, 0, 9999);

            laserFx.gameObject.SetActive(true);
            laserFx.transform.position = target.transform.position + new Vector3(0, 3, 0);
            laserFx.GetComponent<ParticleSystem>().Play();
            // Online, only the local player's instance writes the damage and the last-hit owner,
            // while every instance shows the floating number.
            if (pOnline != null)
            {
                if (pOnline.isLocalPlayer)
                {
                    pOnline.LastHitNetId = ownerID;
                    // When guard is positive, the whole tick goes to the shield; otherwise it is
                    // added to the damage total or taken from HP.
                    if (pOnline.guard > 0)
                    {
                        pOnline.OnShieldDamage(_dmgSec);
                    }
                    else
                    {
                        pOnline.TotalDamage += _dmgSec;

                    }
                }

                if (pOnline.CompareTag("Enemy"))
                {
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOnline.transform);
                }
                else
                {
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOnline.transform, Color.red);
                }

            }
            else if (pBot != null)
            {
                pBot.lastHitId = ownerID;
                if (pBot.guard > 0)
                {
                    pBot.Guard -= _dmgSec;
                }
                else
                {
                    pBot.totalDamage += _dmgSec;
                }

                if (pBot.CompareTag("Enemy"))
                {
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pBot.transform, Color.red);
                }
                else
                {
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pBot.transform);
                }

            }
            else if (pOffline != null)
            {
                if (pOffline.CompareTag("Player"))
                {
                    if (pOffline.guard > 0)
                    {
                        ((PlayerController)pOffline).Guard -= _dmgSec;
                    }
                    else
                    {
                        ((PlayerController)pOffline).CurrentHP -= _dmgSec;
                    }
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOffline.transform, Color.red);

                }
                else
                {
                    if (pOffline.guard > 0)
                    {
                        ((AIController)pOffline).Guard -= _dmgSec;
                    }
                    else
                    {
                        ((AIController)pOffline).CurrentHP -= _dmgSec;
                    }
                    ManualSingletonMono<SGHUDTextManager>.Instance.AddText(_dmgSec.ToString(), pOffline.transform);
                }

            }
        }
    }
    /// <summary>
    /// Zeroes timeRemaining so the base Update does not end the effect a second time, then ends it
    /// immediately.
    /// </summary>
    private void HandleOnOwnerDieEvent()
    {
        timeRemaining = 0;
        EndEffect();
    }
    private void UnsubscribeOwnerDie()
    {
        if (ownerEvents != null)
        {
            ownerEvents.OnDieEvent -= HandleOnOwnerDieEvent;
            ownerEvents = null;
        }
    }
}
