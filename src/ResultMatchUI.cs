/*
 * Post-match result panel whose buttons load the garage scene or reload the active scene for
 * another game; btnFb is hidden when there is no local player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultMatchUI : MonoBehaviour
{
    public Text lbNumKill;
    public Text lbNumBest;

    public GameObject btnFb;

    void OnEnable() {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe == null) {
            btnFb.SetActive(false);
        }
    }

    public void OnClickedGarage() {
        SGSceneManager.LoadLevel("scene_garage");
    }

    public void OnClickedNextGame() {
        // Reloads the currently active scene by name.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
