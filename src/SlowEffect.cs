/*
 * Slows a car while the effect lasts. It cuts the car's horizontal velocity once and caps maxspeed
 * at a fraction of originSpeed; EndEffect restores only the cap.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "StatusEffect/Slow", order = 1)]
public class SlowEffect : StatusEffect
{
    // Percentage by which to reduce object velocities
    public float slowValuePercent;

    private bool isSlow;
    private Vector3 slowVelocity;
    

    public override void ApplyEffect()
    {
        base.ApplyEffect();

        // A car using nitro is left untouched and isSlow stays false, though the base class has
        // already started the countdown.
        if (carPropTarget != null && carPropTarget.isUsingNitro)
        {
            return;
        }

        if (target != null && target.GetComponent<RCCCarControllerV2>())
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            Vector3 _speed = carCont.rigid.velocity;
            // Horizontal velocity and max speed are both scaled by 1 minus slowValuePercent;
            // with 0.3, velocity drops to 70% and the cap to 70% of originSpeed.
            carCont.rigid.velocity = new Vector3(_speed.x * (1 - slowValuePercent), _speed.y, _speed.z * (1 - slowValuePercent));
            carCont.maxspeed = carCont.originSpeed * (1 - slowValuePercent);

            // isSlow guards the label, so a repeated apply scales the speed again without
            // repeating the "Slowed" text.
            if (!isSlow)
            {
                ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Slowed", carPropTarget.refColliders.transform, new Color(126f / 255f, 27f / 255f, 182f / 255f, 1f));
            }
        }

        isSlow = true;
    }


    public override void EndEffect()
    {
        base.EndEffect();

        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            // Only the cap is restored; the velocity was reduced once and is not raised back.
            carCont.maxspeed = carCont.originSpeed;
        }
        isSlow = false;
    }
}
