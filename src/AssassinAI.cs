/*
 * Uses the special skill without aiming when it is ready and a target that is not invisible is
 * within 40 units; the base setup runs before the range is set.
 */
using UnityEngine;

public class AssassinAI : CarAI
{
    protected override void InitAI()
    {
        base.InitAI();
        rangeActiveSpecSkill = 40f;
    }

    protected override void UpdateAISpecialSkill()
    {
        base.UpdateAISpecialSkill();

        if (gun.specialSkill.isCanUse() && target != null && !target.GetComponent<CarProperties>().isInvisible && Vector3.Distance(transform.position, target.position) <= rangeActiveSpecSkill)
        {
            gun.UseSpecialSkill(aiController.carProps.listIgnoreCol);
        }
    }
}
