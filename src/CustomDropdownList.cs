/*
 * Builds a dropdown's item list from Options once, on Awake. Each item's click closes the list,
 * shows the item's name as the caption and stores its index in listValue.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CustomDropdownList : MonoBehaviour
{
    public CustomDropdownItem prefabObj;
    public GameObject ContentObj, TemplateObj;
    public UnityEngine.UI.Text Caption;
    [HideInInspector]
    public int listValue;
    public List<CustomDropdownItemData> Options;
    private bool isInitialized = false;
    private void Awake()
    {
        Init();
    }


    void Init()
    {
        if (!isInitialized)
        {
            for (int i = 0; i < Options.Count; i++)
            {
                // The prefab itself is written before each Instantiate so that each copy inherits
                // its index and label. Afterwards the prefab holds the last option's values.
                prefabObj.ItemValue = i;
                prefabObj.ItemName.text = Options[i].name;
                CustomDropdownItem item = Instantiate(prefabObj).GetComponent<CustomDropdownItem>();
                item.transform.SetParent(ContentObj.transform);
                item.transform.localScale = prefabObj.transform.localScale;
                item.gameObject.SetActive(true);
                // item is declared inside the loop, so each closure captures its own item rather
                // than the last one.
                item.OnItemClick = () =>
                {
                    ContentObj.gameObject.SetActive(false);
                    TemplateObj.gameObject.SetActive(false);
                    Caption.text = item.ItemName.text;
                    listValue = item.ItemValue;
                };
            }
            isInitialized = true;
        }
    }

    void OnListClicked()
    {
        // This flips each object's visibility independently, so they stay in step only if they
        // start in the same state.
        ContentObj.gameObject.SetActive(!ContentObj.gameObject.activeInHierarchy);
        TemplateObj.gameObject.SetActive(!TemplateObj.gameObject.activeInHierarchy);
    }

}

[System.Serializable]
public class CustomDropdownItemData
{
    public string name;
}
