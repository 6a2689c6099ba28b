using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component has no behaviour.
/// </summary>
public class SkillDescriptionUI : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
