/*
 * Hands the target scene name to LoadingSceneController through a static field, then opens the
 * loading scene.
 */
using UnityEngine.SceneManagement;

public class SGSceneManager : Singleton<SGSceneManager>
{
    public static void LoadLevel(string scene)
    {
        LoadingSceneController.sceneLoad = scene;
        SceneManager.LoadScene(SceneName.Loading);
    }
}
