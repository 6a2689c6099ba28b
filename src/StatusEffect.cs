using UnityEngine;
// Base status effect
// Status effects are applied to the containing gameobject
// and work independently from the game loop

public class StatusEffect : ScriptableObject
{
    /// <summary>
    /// Identifies who applied the effect, matched against player unet IDs or bot IDs.
    /// </summary>
    [HideInInspector]
    public uint ownerID;

    public int id;
    public int effectId;
    public float duration;                          // Effect duration
    public bool endDestroy;
    public bool onPlaying;
    protected BaseController pOffline;
    protected AIController pBot;
    protected PlayerControllerNetwork pOnline;
    protected CarProperties carPropTarget;
    protected CarEventHandler carEventTarget;
    protected byte ownerTeam;
    public delegate void EndEffectEvent(StatusEffect effect);
    public event EndEffectEvent OnEndEffect;


    protected GameObject target;                    // A reference to the GameObject that contains the effect
    protected float timeRemaining;                  // Time remaining until the effect ends
   


    // Set the target and player handles
    public GameObject Target
    {
        get
        {
            return target;
        }

        // Bot lookup happens only when BotUnetManager exists; otherwise the offline BaseController
        // is cached, so only one of pBot and pOffline is set.
        set
        {
            target = value;
            if (target != null)
            {
                if (BotUnetManager.Instance != null)
                {
                    pBot = target.GetComponent<AIController>();
                }
                else
                {
                    pOffline = target.GetComponent<BaseController>();
                }
                pOnline = target.GetComponent<PlayerControllerNetwork>();

                carPropTarget = target.GetComponent<CarProperties>();
                carEventTarget = target.GetComponent<CarEventHandler>();
            }
        }
    }

    // Called when the effect is first applied
    public virtual void ApplyEffect()
    {
        // Set time remaining
        timeRemaining = duration;
        // The car's own statusDuration is added on top, so a 2s effect on a car with
        // statusDuration 1 lasts 3s.
        timeRemaining += carPropTarget.statusDuration;
        // Owner team is only resolved in an online match; offline it keeps its previous value.
        if (MainGameObserver.Instance != null)
        {
           
            if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(ownerID))
            {
                ownerTeam = Singleton<SGPlayersManager>.Instance.unetPlayers[ownerID].Team;
            }
            else if (BotUnetManager.Instance.listBotCarController.Count > 0)
            {
                // A bot owner is looked up only when the owner ID is not a networked player.
                var owner = BotUnetManager.Instance.listBotCarController.Find(r => r.id == ownerID);
                if (owner != null)
                {
                    ownerTeam = owner.team;
                }
            }

        }
    }

    // Called when the effect's run is over
    public virtual void EndEffect()
    {
        // Listeners run before a subclass's own EndEffect cleanup, since overrides call base
        // first.
        if (OnEndEffect != null)
        {
            OnEndEffect(this);
        }
    }


    public virtual void ReapplyEffect(StatusEffect effect)
    {

    }
    // Called once per frame, updates timers for runtime status effects
    public virtual void Update()
    {
        // Use time remaining to determine whether the effect is over
        if (timeRemaining > 0)
        {
            timeRemaining -= Time.deltaTime;
            // EndEffect fires once, on the frame the timer first crosses zero; afterwards the
            // guard stops further decrements.
            if (timeRemaining <= 0)
            {
                EndEffect();
            }
        }
    }
}
