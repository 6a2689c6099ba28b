/*
 * Switches between the car list and the skin list from the left or right arrow keys or
 * CameraOrbit.OnToggleSkinList, by clicking whichever of ButtonSkin or ButtonBack is active.
 */
using RALNEREX.Utils;
using UnityEngine;
using UnityEngine.UI;

public class CharacterListComp : MonoBehaviour
{
    public Button ButtonSkin;
    public Button ButtonBack;

    public GameObject characterList;
    public SkinListComp skinList;

    public GameObject unlockMenu;

    void Start()
    {
        // Removing first keeps ToggleSkinUI from being subscribed twice.
        CameraOrbit.OnToggleSkinList -= ToggleSkinUI;
        CameraOrbit.OnToggleSkinList += ToggleSkinUI;
    }

    void OnDestroy()
    {
        CameraOrbit.OnToggleSkinList -= ToggleSkinUI;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            ToggleSkinUI();
        }
    }

    public void ToggleSkinUI()
    {
        if (ButtonSkin.gameObject.activeInHierarchy)
        {
            ButtonSkin.onClick.Invoke();
        }
        else
        {
            ButtonBack.onClick.Invoke();
        }
    }
}
