/// <summary>
/// Scene names passed to SceneManager.LoadScene. Each must match a scene name in the build settings
/// exactly. None holds the string "none" and is not a loadable scene.
/// </summary>
public class SceneName
{
    public const string None                 = "none";
    public const string ServerUnet           = "scene_server_only";
    public const string Login                = "scene_login";
    public const string Loading              = "scene_loading";
    public const string Garage               = "scene_garage";
    public const string Desert_Online        = "scene_desert_online";
    public const string City_Online          = "scene_city_online";
    public const string Arena_Online         = "scene_colosseum_online";
    public const string Tutorial_City        = "scene_tutorial_city";
}
