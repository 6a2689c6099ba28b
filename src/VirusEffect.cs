/*
 * Runs a damage-over-time virus on a target car as a ScriptableObject status effect. ApplyEffect
 * finds the effect's owner by ownerID among network players, network bots or offline cars. If that
 * owner has the ambulance passive, ApplyEffect records its hpAbsorb so that damage heals the
 * owner. It then subscribes to the target's death event and starts Virus_Coroutine on the target's
 * controller, which ticks once per second until duration runs out and then calls EndEffect.
 * EndEffect stops the coroutine, unsubscribes and destroys the instance; on death,
 * HandleOnDieEvent ends the effect and spawns a pooled explosion that carries the same virus
 * onward.
 */
using System.Collections;
using Pathfinding.Util;
using PathologicalGames;
using UnityEngine;

[CreateAssetMenu(menuName = "StatusEffect/Virus", order = 1)]
public class VirusEffect : StatusEffect
{
    /// <summary>
    /// Total damage spread evenly over duration, one share per tick.
    /// </summary>
    public short totalDamageVirus;
    [SerializeField]
    private GameObject virusFx;
    
    //Coroutine
    private Coroutine virusCoroutine;

    //Tracking Player
    private BaseController ownerController;

    private CarProperties ownerCarProp;
    /// <summary>
    /// Fraction of each tick's damage returned to the owner as HP. It stays 0 unless the owner has
    /// the ambulance passive, so the heal is zero in that case.
    /// </summary>
    private float hpAbsorb;

    /// <summary>
    /// One cached wait is reused between ticks, so the ticks are one second apart.
    /// </summary>
    private WaitForSeconds delayEffect = new WaitForSeconds(1f);

    public override void ApplyEffect()
    {
        base.ApplyEffect();

        // With a MainGameObserver instance, the networked lookup runs; without one, only the
        // offline target pOffline is handled.
        if (MainGameObserver.Instance != null)
        {
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(ownerID))
            {
                PlayerControllerNetwork owner = Singleton<SGPlayersManager>.Instance.unetPlayers[ownerID].pNet;
                ownerCarProp = owner.carProps;

                if (owner != null && owner.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                {
                    hpAbsorb = ((AmbulancePassiveSkill) owner.carProps.skillManager.passiveSkill).hpAbsorb;
                }
            }
            else if (BotUnetManager.Instance != null)
            {
                AIController owner = BotUnetManager.Instance.listBotCarController.Find(r => r.id == ownerID);

                if (owner != null)
                {
                    ownerCarProp = owner.carProps;
                    if ( ownerCarProp.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                    {
                        hpAbsorb = ((AmbulancePassiveSkill) ownerCarProp.skillManager.passiveSkill).hpAbsorb;
                    }
                }
            }
            
            if (pOnline != null)
            {
                pOnline.carEvent.OnDieEvent += HandleOnDieEvent;

                virusCoroutine = pOnline.StartCoroutine(Virus_Coroutine());
            }
            else if (pBot != null)
            {
                pBot.carEvent.OnDieEvent += HandleOnDieEvent;

                virusCoroutine = pBot.StartCoroutine(Virus_Coroutine());
            }
        }
        else if (pOffline != null)
        {
            // Offline, ownerController is set only when the owner has the ambulance passive, and
            // only then does the coroutine heal the owner.
            if (SpawnManager.Instance.player.id == ownerID &&  SpawnManager.Instance.player.carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
            {
                ownerController = SpawnManager.Instance.player;

                hpAbsorb = ((AmbulancePassiveSkill)ownerController.carProps.skillManager.passiveSkill).hpAbsorb;
            }
            else
            {
                for(int i=0; i<SpawnManager.Instance.listEnemyInScene.Count; i++)
                {
                    if (SpawnManager.Instance.listEnemyInScene[i].id == ownerID && SpawnManager.Instance.listEnemyInScene[i].carProps.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                    {
                        ownerController = SpawnManager.Instance.listEnemyInScene[i];
                        hpAbsorb = ((AmbulancePassiveSkill)ownerController.carProps.skillManager.passiveSkill).hpAbsorb;
                        
                        break;
                    }
                }
            }
            pOffline.carEvent.OnDieEvent += HandleOnDieEvent;
            virusCoroutine = pOffline.StartCoroutine(Virus_Coroutine());
        }
    }

    /// <summary>
    /// Left empty because the work runs in Virus_Coroutine; the base Update is not called.
    /// </summary>
    public override void Update()
    {

    }

    public override void EndEffect()
    {
        // The coroutine is stopped on each non-null controller, since the one that started it is
        // not recorded.
        if (virusCoroutine != null)
        {
            if (pOnline != null)
            {
                pOnline.StopCoroutine(virusCoroutine);
            }

            if (pOffline != null)
            {
                pOffline.StopCoroutine(virusCoroutine);
            }

            if (pBot != null)
            {
                pBot.StopCoroutine(virusCoroutine);
            }

            virusCoroutine = null;
        }
        
        if (pOnline != null)
        {
            pOnline.carEvent.OnDieEvent -= HandleOnDieEvent;
        }
        else if (pBot != null)
        {
            pBot.carEvent.OnDieEvent -= HandleOnDieEvent;
        }
        else if (pOffline != null)
        {
            pOffline.carEvent.OnDieEvent -= HandleOnDieEvent;
        }
        
        base.EndEffect();
        // Destroys this ScriptableObject instance once it is detached.
        Destroy(this);
    }

    private IEnumerator Virus_Coroutine()
    {
        float _duration = duration;
        // Per-tick damage is truncated to short: totalDamageVirus 100 over duration 4 gives 25 a
        // tick, and over 3.5 it gives 28.
        short _dmgSec = (short)(totalDamageVirus / _duration);

        if (target != null)
        {
            // The virus particle object is created once per car, stored on its CarProperties and
            // reused by later infections.
            if (carPropTarget.virusGameObj == null)
            {
                carPropTarget.virusGameObj = SGGameObjectUtils.LoadGameObject(carPropTarget.particlesContainer, virusFx);
                carPropTarget.virusGameObj.transform.localPosition = carPropTarget.refColliders.transform.localPosition;
            }

            carPropTarget.virusGameObj.SetActive(true);
            while (_duration > 0)
            {
                if (MainGameObserver.Instance != null)
                {
                    // Only the local player's client records the damage and calls CallCmdHealHP
                    // for the owner with _dmgSec times hpAbsorb: 25 times 0.5 gives 12 after
                    // truncation.
                    if (pOnline != null && pOnline.isLocalPlayer)
                    {
                        pOnline.TotalDamage += _dmgSec;
                        pOnline.LastHitNetId = ownerID;
                        pOnline.CallCmdHealHP(ownerID, (short) (_dmgSec * hpAbsorb));
                        if (ownerCarProp != null && ownerCarProp.typePassiveSkill == PassiveSkills.AmbulancePassiveSkill)
                        {
                            ((AmbulancePassiveSkill) ownerCarProp.skillManager.passiveSkill).fx.GetComponent<ParticleSystem>().Play();
                        }
                    }
                    else if (pBot != null)
                    {
                        // Bots take damage only from an owner on another team, or from anyone in
                        // SoloDeathMatch.
                        if (pBot.team != ownerTeam || MainGameObserver.gameMode == GameMode.SoloDeathMatch)
                        {
                            pBot.lastHitId = ownerID;
                            pBot.totalDamage += _dmgSec;
                        }
                    }
                }
                else if (pOffline != null)
                {
                    // The Player tag decides whether the target is cast as the player or as an AI
                    // controller.
                    if (pOffline.CompareTag("Player"))
                    {
                        ((PlayerController) pOffline).CurrentHP -= _dmgSec;
                    }
                    else
                    {
                        ((AIController) pOffline).CurrentHP -= _dmgSec;
                    }

                    if (ownerController != null)
                    {
                        BaseSkill ownerPassive = ownerController.carProps.skillManager.passiveSkill;
                        if (ownerController is PlayerController)
                        {
                            ((PlayerController) ownerController).CurrentHP += (short)(_dmgSec * hpAbsorb);
                            ((AmbulancePassiveSkill)ownerPassive).fx.GetComponent<ParticleSystem>().Play();
                        }
                        else if(ownerController is AIController)
                        {
                            ((AIController) ownerController).CurrentHP += (short)(_dmgSec * hpAbsorb);
                            ((AmbulancePassiveSkill)ownerPassive).fx.GetComponent<ParticleSystem>().Play();
                        }
                    }
                }

                // Damage lands before the count drops, so duration 4 gives 4 ticks, at 0, 1, 2 and
                // 3 seconds, and the break skips a final one-second wait.
                _duration--;
                
                // The damage number is shown every tick, even when a bot skipped damage for being
                // a teammate.
                ManualSingletonMono<SGHUDTextManager>.Instance.AddText("<color=#FF3203FF>" + _dmgSec + "</color>", carPropTarget.refColliders.transform);

                if (_duration <= 0)
                {
                    break;
                }
                
                yield return delayEffect;
            }
           
            carPropTarget.virusGameObj.SetActive(false);

            EndEffect();
        }
    }

    private void HandleOnDieEvent()
    {
        if (virusCoroutine != null)
        {
            if (pOnline != null)
            {
                pOnline.StopCoroutine(virusCoroutine);
            }

            if (pBot != null)
            {
                pBot.StopCoroutine(virusCoroutine);
            }

            if (pOffline != null)
            {
                pOffline.StopCoroutine(virusCoroutine);
            }

            virusCoroutine = null;
            
            this.EndEffect();
        }

        // Whether or not the virus was still running, the dead car spawns a pooled VirusExplosion
        // at its position.
        Transform virusExplosion = PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn("VirusExplosion");
        VirusEffectElemental virusEffectElemental = virusExplosion.GetComponent<VirusEffectElemental>();
        
        // The first VirusEffect in the explosion's list gets this virus's owner, total damage and
        // duration, so the infection spreads unchanged.
        for (int i = 0; i < virusEffectElemental.listEffectInstance.Count; i++)
        {
            if (virusEffectElemental.listEffectInstance[i] is VirusEffect)
            {
                virusEffectElemental.listEffectInstance[i].ownerID = ownerID;
                ((VirusEffect) virusEffectElemental.listEffectInstance[i]).totalDamageVirus = totalDamageVirus;
                ((VirusEffect) virusEffectElemental.listEffectInstance[i]).duration = duration;

                break;
            }
        }
        
        virusExplosion.position = target.transform.position;

        // Hides the particle object on the dead car's root CarProperties.
        target.transform.root.GetComponent<CarProperties>().virusGameObj.SetActive(false);
    }
}
