/*
 * On start, fills the title and content texts from news config entry 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsUI : MonoBehaviour
{
    public Text title;
    public Text content;

    private void Start()
    {
        var config = SGConfigManager.configNews.GetConfigByID(1);
        title.text = config.title;
        content.text = config.content;
    }
   
}
