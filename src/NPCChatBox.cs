/*
 * Types NPC dialogue into a text field at a steady rate. Clicks either finish the typing at once
 * or, once it is done, raise the static event that asks for the next line.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NPCChatBox : MonoBehaviour 
{

	public static System.Action A_NextText;

	public Text Chat_Content;
    public GameObject Arrow;

    private bool isTweening;

    public float TextSpeed = 20;
    private float SpeedDuration = 1;

	public void Resize()
	{
        // Zero offsets make the box fill its anchor area exactly.
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
	}

    public void OnChatBoxClicked()
    {
        if (isTweening)
        {
            // Completing the tween runs its OnComplete callback, which clears the flag and shows
            // the arrow.
            Chat_Content.DOComplete();
        }
        else if (A_NextText != null)
        {
            A_NextText();
        }
    }

    public void SetContent(string content)
    {
        Arrow.SetActive(false);
        // Duration is characters divided by speed, for example 40 characters at 20 gives 2
        // seconds.
        SpeedDuration = content.Length / TextSpeed;

        isTweening = true;
        Chat_Content.DOText(content, SpeedDuration).SetEase(Ease.Linear).OnComplete(() =>
        {
            isTweening = false;
            Arrow.SetActive(true);
        });
    }

   
}
