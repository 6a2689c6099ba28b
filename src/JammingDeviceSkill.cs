/*
 * Jamming support skill that hides the caster from other cars' radars for duration seconds.
 * Offline, UseOnTargetSelf applies it at once: each other enabled Radar-tagged collider stops
 * colliding with the caster's colliders and drops the caster from its owner's listRadarTarget. On
 * the networked path UseOnTargetSelf only reports success, and DoActiveSupportSkill shows the
 * effect instead. Both paths then run one coroutine that plays the sound, waits, restores radar
 * collisions and hides the effect object stored on CarProperties.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class JammingDeviceSkill : BaseSkill
{
    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        if (activeSound == null)
            activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Support Skills/Jamming_01");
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
                return true;
            }
        }
        return false;
    }

    public override void DoActiveSupportSkill_Offline()
    {
        base.DoActiveSupportSkill_Offline();

        GameObject[] radars = GameObject.FindGameObjectsWithTag("Radar");
        for (int i = 0; i < radars.Length; i++)
        {
            // The caster's own radar (same root) and disabled radar colliders are left alone.
            if (radars[i].transform.root == caster.transform || !radars[i].GetComponent<Collider>().enabled)
                continue;
            Physics.IgnoreCollision(radars[i].GetComponent<Collider>(), caster.GetComponent<CarProperties>().refColliders, true);
            radars[i].transform.root.GetComponent<CarProperties>().listRadarTarget.Remove(caster.transform.root);
        }

        CarProperties carProps = caster.GetComponent<CarProperties>();
        if (carProps.jamming == null)
        {
            // The effect object is created once per car and kept on CarProperties, so later
            // activations only re-enable it.
            carProps.jamming = Instantiate(Resources.Load("Prefabs/Effects/Jamming")) as GameObject;
            carProps.jamming.transform.SetParent(carProps.particlesContainer.transform);
            carProps.jamming.transform.localPosition = Vector3.zero;
        }
        carProps.jamming.SetActive(true);
        // A ScriptableObject cannot run coroutines, so the coroutine is hosted on the caster's
        // first MonoBehaviour and stops if that object is destroyed or deactivated.
        caster.GetComponent<MonoBehaviour>().StartCoroutine(DisableJammingDevice_Coroutine());
    }

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();

        CarProperties carProps = caster.GetComponent<CarProperties>();
        if (carProps.jamming == null)
        {
            carProps.jamming = Instantiate(Resources.Load("Prefabs/Effects/Jamming")) as GameObject;
            carProps.jamming.transform.SetParent(carProps.particlesContainer.transform);
            carProps.jamming.transform.localPosition = Vector3.zero;
        }
        carProps.jamming.SetActive(true);
        // isJamming is set through the field cached by the Caster setter, while the local carProps
        // above shadows it; both come from the caster's CarProperties.
        this.carProps.isJamming = true;
        caster.GetComponent<MonoBehaviour>().StartCoroutine(DisableJammingDevice_Coroutine());
    }

    private IEnumerator DisableJammingDevice_Coroutine()
    {
        caster.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
        if (activeSound != null && caster.GetComponent<AudioSource>() != null)
            caster.GetComponent<AudioSource>().PlayOneShot(activeSound, CustomMusicController.VOLUME_SFX);
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
        yield return new WaitForSeconds(duration);

        // After duration, the collision pairs ignored at activation are re-enabled for every
        // enabled radar whose root has CarProperties.
        GameObject[] radars = GameObject.FindGameObjectsWithTag("Radar");
        for (int i = 0; i < radars.Length; i++)
        {
            if (radars[i].transform.root.GetComponent<CarProperties>() != null)
            {
                if (!radars[i].GetComponent<Collider>().enabled || carProps.refColliders == null)
                    continue;
                Physics.IgnoreCollision(radars[i].GetComponent<Collider>(), carProps.refColliders, false);
            }
        }
        // For a remote networked car, toggling the collider off and on makes the physics engine
        // rebuild its contacts with the radars it already overlaps.
        if (caster.GetComponent<PlayerControllerNetwork>() != null && !caster.GetComponent<PlayerControllerNetwork>().isLocalPlayer)
        {
            carProps.refColliders.enabled = false;
            carProps.refColliders.enabled = true;
        }
        carProps.jamming.SetActive(false);
        carProps.isJamming = false;

        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
    }
}
