/*
 * Counts seconds since the scene began. SpeedModifier reports that count divided by 100, so 50
 * seconds give 0.5, which the spawners use to scale enemy speed and spawn gaps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    private float m_SpeedModifier;
    public float SpeedModifier { get { return m_SpeedModifier / 100.0f; } }
    
    private void Update()
    {
        m_SpeedModifier += Time.deltaTime;
    }

    #region OnClickButton Methods
    public void OnGameOverBackButtonClicked()
    {
        SceneManager.LoadSceneAsync("MainMenu");
    }
    #endregion
}
