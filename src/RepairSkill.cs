/*
 * Repair support skill that restores HP in equal steps every 0.1 s over duration seconds. Apply
 * works out the per-step amount. UseOnTargetSelf starts the healing coroutine offline and only
 * reports success for a networked car. The coroutine shows the Heal effect stored on CarProperties
 * while it runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RepairSkill : BaseSkill
{
    private float curTime;
    private const float intervalTime = 0.1f;
    private short intervalRestoreHP;

    public int HpRestore = 500;

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        // tính tổng lượng máu hồi
        short numberRestoreHP = (short)HpRestore;
        // moreSupport counts only if Caster was set before Apply, since carProps is cached by the
        // Caster setter.
        if (carProps != null)
        {
            numberRestoreHP += carProps.moreSupport;
        }
        int countInterval = (int)(duration / intervalTime);
        // Integer division spreads the total over duration / intervalTime steps: 500 over 2 s is
        // 20 steps of 25, and 530 gives 26 per step, 520 in all. duration must be at least
        // intervalTime, or the step count is zero and the division throws.
        intervalRestoreHP = (short)(numberRestoreHP / countInterval);
        if (activeSound == null)
            activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Support Skills/Repair_01");
    }

    public override bool UseOnTargetSelf()
    {
        base.UseOnTargetSelf();

        if (caster != null)
        {
            if (caster.GetComponent<BaseController>() != null)
            {
                caster.GetComponent<MonoBehaviour>().StartCoroutine(Repair_Coroutine());
                return true;
            }
            else if (caster.GetComponent<PlayerControllerNetwork>() != null)
            {
                return true;
            }
        }
        return false;
    }

    public override void DoActiveSupportSkill_Offline()
    {
        base.DoActiveSupportSkill_Offline();
        caster.GetComponent<MonoBehaviour>().StartCoroutine(Repair_Coroutine());
    }

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        caster.GetComponent<MonoBehaviour>().StartCoroutine(Repair_Coroutine());
    }

    private IEnumerator Repair_Coroutine()
    {
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
        curTime = 0;
        if (carProps.repair == null)
        {
            carProps.repair = Instantiate(Resources.Load("Prefabs/Effects/Heal")) as GameObject;
            carProps.repair.transform.SetParent(carProps.particlesContainer.transform);
            carProps.repair.transform.localPosition = Vector3.zero;
        }
        carProps.repair.SetActive(true);

        if (caster.GetComponent<BaseController>() != null)
        {
            WaitForSeconds delay = new WaitForSeconds(intervalTime);
            // The first step is applied before the first wait, and healing stops early if the car
            // dies.
            while (curTime < duration && !carProps.IsDie)
            {
                // call impact repair
                if (caster.GetComponent<PlayerController>() != null)
                {
                    caster.GetComponent<PlayerController>().CurrentHP += intervalRestoreHP;
                }
                else if (caster.GetComponent<AIController>() != null)
                {
                    caster.GetComponent<AIController>().CurrentHP += intervalRestoreHP;
                }
                yield return delay;
                curTime += intervalTime;
            }
        }
        else if (caster.GetComponent<PlayerControllerNetwork>() != null)
        {
            // On a networked car, only the local player sends the repair command, with the step
            // size computed in Apply; every copy waits duration before hiding the effect.
            if (caster.GetComponent<PlayerControllerNetwork>().isLocalPlayer)
                caster.GetComponent<PlayerSkillCommands>().CallCmdRepairSkill(duration, intervalTime, intervalRestoreHP);
            yield return new WaitForSeconds(duration);
        }

        carProps.repair.SetActive(false);
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
    }
}
