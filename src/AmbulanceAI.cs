/*
 * Aims and fires the special skill at the current target, but only when the skill is ready, a
 * target exists and that target is on this car's radar list.
 */
using UnityEngine;

public class AmbulanceAI : CarAI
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
