/*
 * Base ScriptableObject for car skills. Assigning Caster caches that car's CarProperties and
 * CarEventHandler for subclasses. Active checks the cooldown, dispatches on skillTarget to the
 * virtual UseOnTargetSelf or UseOnCurrentTarget hooks that subclasses override, and restarts the
 * cooldown on success. _Update must run every frame for m_currentTimeCooldown to count down.
 */
using UnityEngine;

public enum SkillTargeting
{
    None,
    Self,
    CurrentTarget
}
public class BaseSkill : ScriptableObject
{
    public int id;

    public int effectIconId;
    public string iconName;
    public string nameSkillFX;
    public float timeCooldown;
    public float m_currentTimeCooldown;

    [HideInInspector]
    public GameObject target;

    public SkillTargeting skillTarget;
    public SkillCondition skillCondition;

    public AudioClip activeSound;

    protected CarProperties carProps;
    protected CarEventHandler carEvent;

    public float duration = 2f;

    protected GameObject caster;
    public GameObject Caster
    {
        get { return caster; }
        set
        {
            caster = value;
            if (caster != null)
            {
                carProps = caster.GetComponent<CarProperties>();
                carEvent = caster.GetComponent<CarEventHandler>();
            }
        }
    }

    public float GetSkillCoolDown
    {
        // Remaining cooldown as a fraction: 3 s left of 10 gives 0.3. After expiry it goes
        // negative, since _Update subtracts without a floor.
        get { return m_currentTimeCooldown / timeCooldown; }
    }

    public void InitSkill(int _id)
    {
        id = _id;
    }

    public virtual void _Update()
    {
        m_currentTimeCooldown -= Time.deltaTime;
    }

    public virtual void Apply()
    {
    }

    public virtual bool Active(GameObject target = null)
    {
        if (m_currentTimeCooldown > 0f)
            return false;

        bool active = false;
        // SkillTargeting.None hits the default case, so Active returns false and no cooldown
        // starts.
        switch (skillTarget)
        {
            case SkillTargeting.Self:
                active = UseOnTargetSelf();
                break;
            case SkillTargeting.CurrentTarget:
                active = UseOnCurrentTarget(target);
                break;
            default:
                break;
        }
        // Only a Player-tagged caster restarts the cooldown and hears activeSound; other casters
        // are never put on cooldown here.
        if (active && caster.CompareTag("Player"))
        {
            m_currentTimeCooldown = timeCooldown;
            CustomMusicController.instance.Play3DSFX(activeSound, caster.transform.position, 0f, false, CustomMusicController.VOLUME_SFX);
        }
        return active;
    }

    public virtual void Deactive(GameObject target = null)
    {
    }

    public virtual bool UseOnTargetSelf()
    {
        target = caster;
        return true;
    }

    public virtual bool UseOnCurrentTarget(GameObject _target)
    {
        target = _target;
        return true;
    }

    public virtual void DoActiveSupportSkill_Offline()
    {
    }

    public virtual void DoActiveSupportSkill()
    {
    }

    /// <summary>
    /// Passive skills report success only when the given condition equals skillCondition; the base
    /// overload with param ignores param.
    /// </summary>
    public virtual bool DoActivePassiveSkill(SkillCondition _skillCondition)
    {
        return skillCondition == _skillCondition;
    }

    public virtual bool DoActivePassiveSkill(SkillCondition _skillCondition, object param)
    {
        return skillCondition == _skillCondition;
    }
}
