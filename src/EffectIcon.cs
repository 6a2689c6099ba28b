/*
 * Keeps a row of buff and debuff icons for the local player, keyed by effect id. AddEffectIcon
 * builds one icon from the config record, ReapplyEffectIcon resets an existing icon's duration,
 * and RemoveEffectIcon destroys the icon and drops its key, so the dictionary and the children of
 * content change together.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectIcon : ManualSingletonMono<EffectIcon>
{
    /// <summary>
    /// Cap on the children of content; effects added past it get no icon.
    /// </summary>
    const int maxIcon = 8;

    public GameObject content;
    public GameObject iconPrefab;
    [HideInInspector]
    public PlayerControllerNetwork refPlayerMe;
    /// <summary>
    /// One entry per effect id; adding an id that is already present does nothing.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, ItemEffectIcon> dictEffectIcons = new System.Collections.Generic.Dictionary<int, ItemEffectIcon>();


    #region Public Method

    public void AddEffectIcon(int idEffect)
    {
        // Check if player me is already die
        if (refPlayerMe != null && refPlayerMe.carProps.IsDie)
            return;
        
        if (dictEffectIcons.ContainsKey(idEffect))
            return;
        
        if(content.transform.childCount >= maxIcon)
            return;

        ConfigEffectRecord info = SGConfigManager.configEffect.GetInfoEffectByID(idEffect);
        if(info == null)
        {
            Debug.LogError("Can't get ConfigEffect with id = " + idEffect);
            return;
        }

        // Create effect icon
        GameObject effect = SGGameObjectUtils.LoadGameObject(content.transform, iconPrefab);
        if (effect != null)
        {
            ItemEffectIcon script = effect.GetComponent<ItemEffectIcon>();
            if (script != null)
            {
                script.id = info.id;
                script.Duration = info.duration;

                // The first non-empty icon name wins, in the order weapon item, passive, special,
                // support skill; if all are empty the prefab's sprite stays.
                if (info.iconWeaponItem != string.Empty)
                {
                    script.imageIcon.sprite = SpriteRepository.GetWeaponItemSprite(info.iconWeaponItem);
                }
                else if (info.iconPassiveSkill != string.Empty)
                {
                    script.imageIcon.sprite = SpriteRepository.GetSkillSprite(info.iconPassiveSkill);
                }
                else if (info.iconSpecialSkill != string.Empty)
                {
                    script.imageIcon.sprite = SpriteRepository.GetSkillSprite(info.iconSpecialSkill);
                }
                else if (info.iconSupportSkill != string.Empty)
                {
                    script.imageIcon.sprite = SpriteRepository.GetSkillSprite(info.iconSupportSkill);
                }
                
                // A green border marks a buff, a red one a debuff.
                if (info.isBuff)
                {
                    script.border.color = Color.green;
                }
                else
                {
                    script.border.color = Color.red;
                }

                effect.SetActive(true);

                // Keyed by the record's id rather than by idEffect.
                dictEffectIcons.Add(script.id, script);
            }
            
        }
    }

    public void ReapplyEffectIcon(int idEffect)
    {
        // Check if player me is already die
        if (refPlayerMe != null && refPlayerMe.carProps.IsDie)
            return;

        if (!dictEffectIcons.ContainsKey(idEffect)) 
            return;

        ConfigEffectRecord info = SGConfigManager.configEffect.GetInfoEffectByID(idEffect);
        if (info == null)
        {
            Debug.LogError("Can't get ConfigEffect with id = " + idEffect);
            return;
        }

        // Only the duration field is refreshed; sprite and border stay as first set.
        dictEffectIcons[idEffect].duration = info.duration;
    }

    public void RemoveEffectIcon(int idEffect)
    {
        // Unknown ids are ignored, so removing the same id twice has no effect.
        if (dictEffectIcons.ContainsKey(idEffect))
        {
            Destroy(dictEffectIcons[idEffect].gameObject);
            dictEffectIcons.Remove(idEffect);
        }
    }
    #endregion
}
