/*
 * Jump support skill that launches the caster's car upward, allowed only while both front wheels
 * are grounded. Offline, UseOnTargetSelf applies the jump through DoActiveSupportSkill_Offline and
 * flags IsJumping on the driver component. On the networked path it only reports success, and
 * DoActiveSupportSkill performs the same launch for a PlayerControllerNetwork car. Both launches
 * set vertical velocity from CarProperties.jumpForce, reduce it when something is overhead, halve
 * horizontal speed and spawn nameSkillFX under the car.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class JumpSkill : BaseSkill
{
    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;
    }

    public override bool UseOnTargetSelf()
    {
        base.UseOnTargetSelf();

        if (caster != null)
        {
            if (caster.GetComponent<BaseController>() != null)
            {
                BaseController baseController = caster.GetComponent<BaseController>();
                // Returning false while either front wheel is airborne means Active starts no
                // cooldown, so the skill can be retried once the car lands.
                if (baseController.CarController.FrontLeftWheelCollider.isGrounded
                    && baseController.CarController.FrontRightWheelCollider.isGrounded
                    )
                {
                    if (caster.GetComponent<BaseController>() != null)
                    {
                        DoActiveSupportSkill_Offline();
                        // A Player-tagged caster gets IsJumping on its CarUserControl, any other
                        // caster on its CarAI; the matching component must exist.
                        if (caster.CompareTag("Player"))
                            caster.GetComponent<CarUserControl>().IsJumping = true;
                        else
                            caster.GetComponent<CarAI>().IsJumping = true;
                    }

                    return true;
                }
            }
            else if (caster.GetComponent<PlayerControllerNetwork>() != null)
            {
                PlayerControllerNetwork playerControllerNetwork = caster.GetComponent<PlayerControllerNetwork>();
                if (playerControllerNetwork.CarController.FrontLeftWheelCollider.isGrounded
                    && playerControllerNetwork.CarController.FrontRightWheelCollider.isGrounded
                    )
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override void DoActiveSupportSkill_Offline()
    {
        base.DoActiveSupportSkill_Offline();

        RCCCarControllerV2 carController = caster.GetComponent<BaseController>().CarController;
        // Launch speed for a peak height of jumpForce, from v = sqrt(2gh). With gravity -9.81 and
        // jumpForce 2, v = sqrt(39.24), about 6.26 units per second.
        float jumpVelocity = Mathf.Sqrt(-2 * Physics.gravity.y * carProps.jumpForce);

        Vector3 ray = caster.transform.position + new Vector3(0, 5, 0);
        // The line runs 5 units straight up from the car and tests only layer mask 1, the Default
        // layer. A hit divides the speed by 2.5, so 6.26 becomes about 2.5.
        if (Physics.Linecast(caster.transform.position, ray, 1))
        {
            jumpVelocity /= 2.5f;     // xe đang ở dưới cầu thì nhảy lên hạn chế một chút
        }
        // Vertical velocity is replaced outright and horizontal velocity is halved, so the jump
        // also brakes the car.
        carController.rigid.velocity = new Vector3(carController.rigid.velocity.x / 2f, jumpVelocity, carController.rigid.velocity.z / 2f);

        GameObject jumpFX = SGGameObjectUtils.LoadGameObject("Prefabs/Effects/" + nameSkillFX);
        if (jumpFX != null)
        {
            // The effect sits under the centre of the collider bounds at front-wheel height and is
            // parented to the car so it travels with it.
            Vector3 position = new Vector3(caster.GetComponent<CarProperties>().refColliders.bounds.center.x,
                                            carController.FrontLeftWheelCollider.transform.position.y,
                                            caster.GetComponent<CarProperties>().refColliders.bounds.center.z);
            jumpFX.transform.position = position;
            jumpFX.transform.SetParent(caster.transform);
        }
        caster.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
        if (activeSound != null && caster.GetComponent<AudioSource>() != null)
            caster.GetComponent<AudioSource>().PlayOneShot(activeSound);
    }

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();

        // Does nothing unless the caster has PlayerControllerNetwork. The launch matches the
        // offline one, but the effect is centred on CarProperties.com and IsJumping goes to
        // CarUserControlNetwork.
        if (caster.GetComponent<PlayerControllerNetwork>() != null)
        {
            RCCCarControllerV2 carController = caster.GetComponent<PlayerControllerNetwork>().CarController;
            float jumpVelocity = Mathf.Sqrt(-2 * Physics.gravity.y * carProps.jumpForce);

            Vector3 ray = caster.transform.position + new Vector3(0, 5, 0);
            if (Physics.Linecast(caster.transform.position, ray, 1))
            {
                jumpVelocity /= 2.5f;     // xe đang ở dưới cầu thì nhảy lên hạn chế một chút
            }
            carController.rigid.velocity = new Vector3(carController.rigid.velocity.x / 2f, jumpVelocity, carController.rigid.velocity.z / 2f);

            GameObject jumpFX = SGGameObjectUtils.LoadGameObject("Prefabs/Effects/" + nameSkillFX);
            if (jumpFX != null)
            {
                Vector3 position = new Vector3(caster.GetComponent<CarProperties>().com.position.x,
                                                carController.FrontLeftWheelCollider.transform.position.y,
                                                caster.GetComponent<CarProperties>().com.position.z);
                jumpFX.transform.position = position;
                jumpFX.transform.SetParent(caster.transform);
            }
            caster.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
            if (activeSound != null && caster.GetComponent<AudioSource>() != null)
                caster.GetComponent<AudioSource>().PlayOneShot(activeSound);
            caster.GetComponent<CarUserControlNetwork>().IsJumping = true;
        }
    }
}
