/*
 * Turns link tags in a TextMeshPro UI text into hover popups and clickable URLs. Awake finds the
 * text and its canvas, uses no camera for a screen-space overlay canvas, and creates one hidden
 * popup under the canvas. While the pointer is over the object, LateUpdate finds the link under
 * the mouse each frame, hides the popup when that link changes, and shows it at the pointer for
 * the link IDs "id_01" and "id_02". A click waits one second and then opens the clicked link's
 * visible text as a URL.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;


public class TMP_CreateHyperLink : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerUpHandler
{
    public RectTransform TextPopup_Prefab_01;
    RectTransform m_TextPopup_RectTransform;
    TextMeshProUGUI m_TextPopup_TMPComponent;

    const string k_LinkText = "You have selected link <#ffff00>";
    const string k_WordText = "Word Index: <#ffff00>";

    TextMeshProUGUI m_TextMeshPro;
    Canvas m_Canvas;
    Camera m_Camera;

    /// <summary>
    /// Set by pointer enter and exit; it limits the link hit test to frames where the pointer is
    /// over this text.
    /// </summary>
    bool isHoveringObject;

    /// <summary>
    /// Index of the link the popup was last shown for, or -1 when none is selected.
    /// </summary>
    int m_selectedLink = -1;

    bool leftApp;

    void Awake()
    {
        m_TextMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        m_Canvas = gameObject.GetComponentInParent<Canvas>();

        // Get a reference to the camera if Canvas Render Mode is not ScreenSpace Overlay.
        if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            m_Camera = null;
        else
            m_Camera = m_Canvas.worldCamera;

        // Instantiate Text Popup Prefabs using the assigned RectTransform component.
        m_TextPopup_RectTransform = Instantiate(TextPopup_Prefab_01);
        m_TextPopup_RectTransform.SetParent(m_Canvas.transform, false);

        m_TextPopup_TMPComponent = m_TextPopup_RectTransform.GetComponentInChildren<TextMeshProUGUI>();
        m_TextPopup_RectTransform.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        if (isHoveringObject)
        {
            // Returns -1 when the mouse is over no link.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, Input.mousePosition, m_Camera);

            // Clear previous link selection if one existed.
            if ((linkIndex == -1 && m_selectedLink != -1) || linkIndex != m_selectedLink)
            {
                m_TextPopup_RectTransform.gameObject.SetActive(false);
                m_selectedLink = -1;
            }

            // Handle new Link selection.
            if (linkIndex != -1 && linkIndex != m_selectedLink)
            {
                m_selectedLink = linkIndex;

                TMP_LinkInfo linkInfo = m_TextMeshPro.textInfo.linkInfo[linkIndex];

                Vector3 worldPointInRectangle = new Vector3();
                RectTransformUtility.ScreenPointToWorldPointInRectangle(m_TextMeshPro.rectTransform, Input.mousePosition, m_Camera, out worldPointInRectangle);

                // Any other link ID is still stored as selected but shows no popup.
                switch (linkInfo.GetLinkID())
                {
                    case "id_01":
                        m_TextPopup_RectTransform.position = worldPointInRectangle;
                        m_TextPopup_RectTransform.gameObject.SetActive(true);
                        m_TextPopup_TMPComponent.text = k_LinkText + " ID 01";
                        break;
                    case "id_02":
                        m_TextPopup_RectTransform.position = worldPointInRectangle;
                        m_TextPopup_RectTransform.gameObject.SetActive(true);
                        m_TextPopup_TMPComponent.text = k_LinkText + " ID 02";
                        break;
                }

            }
        }
    }

   
    public void OnPointerEnter(PointerEventData eventData)
    {
        isHoveringObject = true;
    }

  
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving stops the per-frame check but keeps the popup and m_selectedLink as they are.
        isHoveringObject = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, Input.mousePosition, m_Camera);

        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = m_TextMeshPro.textInfo.linkInfo[linkIndex];

            Debug.Log(linkInfo.GetLinkText());
            // The link's visible text, not its ID, is what gets opened as the URL.
            StartCoroutine(OpenFacebookPage(linkInfo.GetLinkText()));
        }
    }

    void OnApplicationPause()
    {
        leftApp = true;
    }

    IEnumerator OpenFacebookPage(string linkText)
    {
        yield return new WaitForSeconds(1f);
        Application.OpenURL(linkText);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
