/*
 * Uses the special skill when it is ready and a target that is not invisible is within 15 units
 * and in the front half of the car.
 */
using UnityEngine;

public class BigFootAI : CarAI
{
    protected override void InitAI()
    {
        base.InitAI();
        if (gun != null)
        {
            rangeActiveSpecSkill = (gun.specialSkill as BigFootSpecialSkill).RadiusImpact - 1;
        }
        rangeActiveSpecSkill = 15f;

    }

    protected override void UpdateAISpecialSkill()
    {
        base.UpdateAISpecialSkill();

        if (gun.specialSkill.isCanUse() && target != null && !target.GetComponent<CarProperties>().isInvisible && Vector3.Distance(transform.position, target.position) <= rangeActiveSpecSkill)
        {
            Vector3 localVectorTarget = transform.InverseTransformDirection(target.position - transform.position);
            // The offset is turned into local space and compared with local forward: a target
            // straight ahead gives 0, one directly to the right gives 90 and passes, one behind
            // gives 180 and fails; multiplying by the sign of x does not change the Abs test.
            float AngleDetaVectorTargetFoward = Vector3.Angle(Vector3.forward, localVectorTarget) * Mathf.Sign(localVectorTarget.x);
            if (Mathf.Abs(AngleDetaVectorTargetFoward) <= 90f)
            {
                gun.UseSpecialSkill(aiController.carProps.listIgnoreCol);
            }

        }
    }
}
