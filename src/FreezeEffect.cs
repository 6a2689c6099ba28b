/*
 * Freezes a car in place while the effect lasts. ApplyEffect makes the car's rigidbody kinematic
 * and disables the input component for the controller handle that the base Target setter filled.
 * It also stops the player's MainUI or stuns an AI, and shows a pooled ice-cube effect with a
 * "Freezed" label. EndEffect undoes each step, but a car that has died keeps its kinematic
 * rigidbody. When the target has no RCCCarControllerV2, both methods do only what the base class
 * does.
 */
using UnityEngine;
using PathologicalGames;

[CreateAssetMenu(menuName = "StatusEffect/Freeze", order = 1)]
public class FreezeEffect : StatusEffect
{
    [SerializeField]
    private GameObject iceCube;
    private Transform fxObject;
    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            // A kinematic rigidbody ignores forces, so the car stops responding to physics until
            // EndEffect clears the flag.
            carCont.rigid.isKinematic = true;

            if (pOnline != null)
            {
                pOnline.GetComponent<CarUserControlNetwork>().enabled = false;
                // A copy that is not the local player also empties its buffered _inputsList and
                // _resultsList.
                if (!pOnline.isLocalPlayer)
                {
                    pOnline.GetComponent<CarUserControlNetwork>()._inputsList.Clear();
                    pOnline.GetComponent<CarUserControlNetwork>()._resultsList.Clear();
                }
            }
            else
            {
                if (pOffline != null)
                {
                    pOffline.GetComponent<CarUserControl>().enabled = false;
                }
                else if (pBot != null)
                {
                    pBot.GetComponent<CarUserControl>().enabled = false;
                }
            }
            // Clears the frost damage tally on CarProperties, the same counter that FrostEffect
            // builds toward its freeze threshold.
            carPropTarget.totalDamageIce = 0;
            if (target.CompareTag("Player"))
            {
                ManualSingletonMono<MainUI>.Instance.enabled = false;
            }
            else
            {
                if (target.GetComponent<AIController>() != null)
                {
                    target.GetComponent<AIController>().isStunned = true;
                }
            }
            // The ice cube is spawned from the EFFECTS pool only the first time; later applies
            // move and reactivate the cached transform.
            if (fxObject == null)
            {
                fxObject = PoolManager.Pools[DefinedPoolName.EFFECTS].Spawn(iceCube);
            }
            fxObject.transform.position = target.transform.position;
            fxObject.transform.rotation = Quaternion.Euler(new Vector3(270, 0, 0));
            fxObject.gameObject.SetActive(true);

            ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Freezed", carPropTarget.refColliders.transform, new Color(0f, 0f, 1f, 0f));
        }

    }

    public override void EndEffect()
    {
        base.EndEffect();
        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            carPropTarget.totalDamageIce = 0;
            // A car that died while frozen keeps its kinematic rigidbody.
            if (!carPropTarget.IsDie)
            {
                carCont.rigid.isKinematic = false;
            }

            if (pOnline != null)
            {
                pOnline.GetComponent<CarUserControlNetwork>().enabled = true;
            }
            else
            {
                if (pOffline != null)
                {
                    pOffline.GetComponent<CarUserControl>().enabled = true;
                }
                else if (pBot != null)
                {
                    pBot.GetComponent<CarUserControl>().enabled = true;
                }
            }
            if (target.CompareTag("Player"))
            {
                ManualSingletonMono<MainUI>.Instance.enabled = true;
            }
            else
            {
                if (target.GetComponent<AIController>() != null)
                {
                    target.GetComponent<AIController>().isStunned = false;
                }
            }
            if (fxObject != null)
            {
                fxObject.gameObject.SetActive(false);
            }
        }

    }
}
