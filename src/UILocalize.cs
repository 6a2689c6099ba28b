/*
 * Sets the text of a Text or TextMeshProUGUI on this object to the localized string for key. Start
 * performs the first lookup and sets mStarted, so OnEnable repeats the lookup only on later
 * enables, once every component has had its Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILocalize : MonoBehaviour
{
    public string key;
    bool mStarted = false;

    public string value
    {
        set
        {
            // Null or empty lookups are ignored, which leaves the current text in place. When both
            // components exist, Text wins.
            if (!string.IsNullOrEmpty(value))
            {
                Text lbl = GetComponent<Text>();
                if (lbl != null)
                {
                    lbl.text = value;
                }
                else
                {
                    TextMeshProUGUI txtMesh = GetComponent<TextMeshProUGUI>();
                    if (txtMesh != null)
                    {
                        txtMesh.text = value;
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        if (mStarted) OnLocalize();
    }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    public void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            Text text = GetComponent<Text>();
            if (text != null)
            {
                // Storing the authored text as key means later calls look up the same key, even
                // after the label shows its translation.
                key = text.text;
            }
            else
            {
                TextMeshProUGUI txtMesh = GetComponent<TextMeshProUGUI>();
                if (txtMesh != null) key = txtMesh.text;
            }
        }

        if (!string.IsNullOrEmpty(key))
        {
            value = SGLocalizationManager.GetString(key);
        }
    }
}
