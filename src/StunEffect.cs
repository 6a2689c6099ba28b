/*
 * Stuns a car. ApplyEffect makes its rigidbody kinematic, disables the input component, blocks the
 * player's MainUI or flags an AI as stunned, and shows a yellow "Stunned" label. EndEffect
 * reverses these steps, and both methods act only when the target has an RCCCarControllerV2.
 */
using UnityEngine;

public class StunEffect : StatusEffect
{
    public override void ApplyEffect()
    {

        base.ApplyEffect();

        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            // A kinematic body stops responding to physics forces, which holds the car in place
            // until EndEffect clears the flag.
            carCont.rigid.isKinematic = true;
            // With a MainGameObserver present, the networked player or bot input is disabled;
            // otherwise only the offline controller's CarUserControl is disabled, when there is
            // one.
            if (MainGameObserver.Instance != null)
            {
                if (pOnline != null)
                {
                    var cont = pOnline.GetComponent<CarUserControlNetwork>();
                    cont.enabled = false;
                    // A copy that is not the local player also empties its buffered _inputsList
                    // and _resultsList.
                    if (!pOnline.isLocalPlayer)
                    {
                        cont._inputsList.Clear();
                        cont._resultsList.Clear();
                    }
                }
                else if (pBot != null)
                {
                    var cont = pBot.GetComponent<CarUserControl>();
                    cont.enabled = false;
                }
            }
            else
            {
                if (pOffline != null)
                {
                    if (pOffline.GetComponent<CarUserControl>() != null)
                    {
                        pOffline.GetComponent<CarUserControl>().enabled = false;
                    }
                }
            }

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
            ManualSingletonMono<SGHUDTextManager>.Instance.AddText("Stunned", target.GetComponent<CarProperties>().refColliders.transform, Color.yellow);
        }
    }

    public override void EndEffect()
    {
        base.EndEffect();

        if (target != null && target.GetComponent<RCCCarControllerV2>() != null)
        {
            RCCCarControllerV2 carCont = target.GetComponent<RCCCarControllerV2>();
            CarProperties carProp = target.GetComponent<CarProperties>();
            // A car that died during the stun keeps its kinematic rigidbody.
            if (!carProp.IsDie)
            {
                carCont.rigid.isKinematic = false;
            } 
            // Re-enabling tries pOnline, then pOffline, then pBot, so at most one input component
            // is switched back on.
            if (pOnline != null)
            {
                pOnline.GetComponent<CarUserControlNetwork>().enabled = true;
            }
            else if (pOffline != null)
            {
                if (pOffline.GetComponent<CarUserControl>() != null)
                {
                    pOffline.GetComponent<CarUserControl>().enabled = true;
                }
            }
            else if (pBot != null)
            {
                if (pBot.GetComponent<CarUserControl>() != null)
                {
                    pBot.GetComponent<CarUserControl>().enabled = true;
                }
            }
            // Player-tagged targets get MainUI back; others clear AIController.isStunned if they
            // have an AIController.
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
        }
    }
}
