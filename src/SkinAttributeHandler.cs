/*
 * Turns a skin's single attribute bonus into changes on a car. Apply filters out empty records,
 * and ApplyAttribute looks the attribute ID up in the skin-attribute config and picks a handler by
 * the config's name. Each handler edits either the player's max HP or values on the car's
 * CarProperties. The constructor used decides whether the offline or the network player is edited,
 * and CarProperties is fetched once at construction.
 */
using UnityEngine;

public class SkinAttributeHandler
{
    #region Attribute

    private PlayerController pOffline;
    private PlayerControllerNetwork pOnline;

    private CarProperties carProps;
    #endregion

    #region Constructor

    public SkinAttributeHandler(PlayerController _pOffline)
    {
        pOffline = _pOffline;
        
        carProps = pOffline.GetComponent<CarProperties>();
    }

    public SkinAttributeHandler(PlayerControllerNetwork _pOnline)
    {
        pOnline = _pOnline;

        carProps = pOnline.GetComponent<CarProperties>();
    }
    #endregion

    public void Apply(ConfigSkinRecord data)
    {
        // A zero attribute ID or a zero value means the skin grants no bonus.
        if (data.idAttribute != 0 && data.value != 0)
        {
            ApplyAttribute(data.idAttribute, data.value);
        }
    }

    public void ApplyAttribute(int _idAttribute, int value)
    {
        ConfigSkinAttributeRecord config = SGConfigManager.configSkinAttribute.GetSkinByID(_idAttribute);

        if (config != null)
        {
            // The config name is parsed into SkinAttribute, with None passed as the fallback;
            // names matching no case do nothing.
            switch (Utils.ToEnum(config.name, SkinAttribute.None))
            {
                case SkinAttribute.None:
                    break;
                case SkinAttribute.MaxHP:
                    AddMaxHP(value);
                    break;
                case SkinAttribute.SupportSkillCoolDown:
                    ReduceSupportSkillCoolDown(value);
                    break;
                case SkinAttribute.BadEffectDuration:
                    AddDurationBadEffect(value);
                    break;
            }
        }
    }

    private void AddMaxHP(int value)
    {
        if (value != 0)
        {
            if (pOffline != null)
            {
                // The percent increase is truncated to short: maxHP 500 with value 20 adds 100,
                // giving 600.
                pOffline.maxHP = (short)(pOffline.maxHP + (short)(pOffline.maxHP * (value / 100f)));
            }
            else if (pOnline != null)
            {
                pOnline.NetworkmaxHP = (short)(pOnline.maxHP + (short)(pOnline.maxHP * (value / 100f)));
            }
        }
    }

    private void ReduceSupportSkillCoolDown(int value)
    {
        if (value != 0)
        {
            // A percentage off each support skill's cooldown: value 10 turns 20 s into 18 s.
            for (int i = 0; i < carProps.skillManager.supportSkills.Count; i++)
            {
                carProps.skillManager.supportSkills[i].timeCooldown *= (1 - value / 100f);
            }
        }
    }

    private void AddDurationBadEffect(int value)
    {
        if (value != 0)
        {
            // Adds value as hundredths: value 50 adds 0.5 to statusDuration.
            carProps.statusDuration += (value / 100f);
        }
    }
}
