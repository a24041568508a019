/*
 * Drives the main menu buttons. Play plays a sound, shows a tutorial image and loads the Main
 * scene five seconds later; the leaderboard buttons swap which panel is active. The first instance
 * registers as instance and persists across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance = null;

    [SerializeField]
    private GameObject m_LeaderBoardMenu;
    [SerializeField]
    private GameObject m_MainMenu;

    [SerializeField]
    private GameObject m_TutorialImage;

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            // A later copy neither replaces instance nor is kept across loads.
            instance = this;
        }
    }

    #region OnClickButton Methods
    public void OnPlayButtonClicked()
    {
        GetComponent<AudioSource>().Play();
        m_TutorialImage.SetActive(true);
        // Invoke calls the private method by name after 5 seconds, and the tutorial image stays on
        // screen meanwhile.
        Invoke("LaunchGameScene", 5);
    }
    private void LaunchGameScene()
    {
        SceneManager.LoadSceneAsync("Main");
    }

    public void OnDisplayLeaderBoardButtonClicked()
    {
        m_LeaderBoardMenu.SetActive(true);
        m_MainMenu.SetActive(false);
    }
    public void OnBackLeaderBoardButtonClicked()
    {
        m_LeaderBoardMenu.SetActive(false);
        m_MainMenu.SetActive(true);
    }

    public void OnQuitGameButtonClicked()
    {
        Application.Quit();
    }
    #endregion
}
