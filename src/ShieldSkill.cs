/*
 * Shield support skill that gives the caster a guard value for up to duration seconds. Offline,
 * UseOnTargetSelf runs the shield at once. A networked car is refused while its shield object is
 * active and otherwise gets the shield from DoActiveSupportSkill. Both coroutines set Guard and
 * wait until time runs out, the car dies or guard reaches zero, then hide the shield object and
 * reset Guard to 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShieldSkill : BaseSkill
{
    private float curTime;
    [SerializeField]
    private short guard = 500;

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        if (activeSound == null)
            activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Support Skills/Shield_01");
    }

    public override bool UseOnTargetSelf()
    {
        base.UseOnTargetSelf();

        if (caster != null)
        {
            if (caster.GetComponent<BaseController>() != null)
            {
                DoActiveSupportSkill_Offline();
                return true;
            }
            else if (caster.GetComponent<PlayerControllerNetwork>() != null)
            {
                // Returning false here keeps Active from restarting the cooldown while a shield is
                // already up.
                if (carProps.shield.activeSelf)
                    return false;
                return true;
            }
        }
        return false;
    }

    public override void DoActiveSupportSkill_Offline()
    {
        base.DoActiveSupportSkill_Offline();
        caster.GetComponent<MonoBehaviour>().StartCoroutine(Shield_Coroutine_Offline());
    }

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        caster.GetComponent<MonoBehaviour>().StartCoroutine(Shield_Coroutine());
    }

    private IEnumerator Shield_Coroutine_Offline()
    {
        caster.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
        if (activeSound != null && caster.GetComponent<AudioSource>() != null)
            caster.GetComponent<AudioSource>().PlayOneShot(activeSound, CustomMusicController.VOLUME_SFX);
        curTime = 0;
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
        if (caster.GetComponent<PlayerController>() != null)
        {
            // Player cars get guard plus CarProperties.moreShield, while AI cars get guard alone.
            // A caster with both components gets both assignments, the AI one last.
            caster.GetComponent<PlayerController>().Guard = (short)(guard + carProps.moreShield);
        }
        if (caster.GetComponent<AIController>() != null)
        {
            caster.GetComponent<AIController>().Guard = guard;
        }
        // Polled once per frame; the guard field on BaseController reaching zero ends the shield
        // early.
        while (curTime < duration && !carProps.IsDie && caster.GetComponent<BaseController>().guard > 0)
        {
            curTime += Time.deltaTime;
            yield return null;
        }
        carProps.shield.SetActive(false);
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
        if (caster.GetComponent<PlayerController>() != null)
        {
            caster.GetComponent<PlayerController>().Guard = 0;
        }
        if (caster.GetComponent<AIController>() != null)
        {
            caster.GetComponent<AIController>().Guard = 0;
        }
    }

    private IEnumerator Shield_Coroutine()
    {
        curTime = 0;
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(13);

        PlayerControllerNetwork player = caster.GetComponent<PlayerControllerNetwork>();

        carProps.shield.SetActive(true);
        // The networked path shows the shield object itself, and the local player also sends the
        // guard change through CallCmdUpdateGuard, true here and false at the end.
        player.Guard = (short)(guard + carProps.moreShield);
        if (player.isLocalPlayer)
            player.CallCmdUpdateGuard(true);

        while (curTime < duration && !carProps.IsDie && player.guard > 0)
        {
            curTime += Time.deltaTime;
            yield return null;
        }
        carProps.shield.SetActive(false);
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(13);
        player.Guard = 0;
        if (player.isLocalPlayer)
            player.CallCmdUpdateGuard(false);
    }
}
