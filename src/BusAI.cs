/*
 * Aims and fires the special skill at the current target once the skill is ready and the target is
 * in this car's radar list, facing from the skill's transform toward the target.
 */
using UnityEngine;

public class BusAI : CarAI
{
    protected override void InitAI()
    {
        base.InitAI();

    }

    protected override void UpdateAISpecialSkill()
    {
        base.UpdateAISpecialSkill();

        if (gun.specialSkill.isCanUse() && target != null && aiController.carProps.listRadarTarget.Contains(target))
        {
            Quaternion fireRotation = Quaternion.LookRotation(target.position - gun.specialSkill.transform.position);
            gun.UseSpecialSkill(target, fireRotation, aiController.carProps.listIgnoreCol);
        }

    }
}
