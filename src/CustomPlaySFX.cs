/*
 * On Start hooks this object's Button, if present, to play clip through
 * CustomMusicController.instance at VOLUME_SFX; removing first avoids a duplicate handler.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomPlaySFX : MonoBehaviour
{
    public AudioClip clip;
    private Button button;

    private AudioSource source;

    private void Start()
    {
        if (!button) button = GetComponent<Button>();
        if (button)
        {
            button.onClick.RemoveListener(PlaySFX);
            button.onClick.AddListener(PlaySFX);
        }
    }

    public void PlaySFX()
    {
        CustomMusicController.instance.PlaySFX(clip, 0, CustomMusicController.VOLUME_SFX);
    }
}
