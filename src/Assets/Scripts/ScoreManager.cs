/*
 * Keeps high scores across sessions in PlayerPrefsX under the key HighScore, sorted from best to
 * worst. Start loads the stored array and adds one leaderboard item per score to the scroll view.
 * SaveScore adds a score, re-sorts and writes the whole array back. The first instance persists
 * across scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance = null;
    private List<int> m_HighScore;

    [SerializeField]
    private Transform m_LeaderBoardScrollView;
    [SerializeField]
    private Object m_LeaderBoardItemPrefab;

    private void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    private void Start()
    {
        int[] highscore = PlayerPrefsX.GetIntArray("HighScore", 0, 0);
        m_HighScore = new List<int>();


        for (int i = 0; i < highscore.Length; ++i)
        {
            m_HighScore.Add(highscore[i]);
            GameObject leaderBoardItem = Instantiate(m_LeaderBoardItemPrefab, m_LeaderBoardScrollView) as GameObject;

            leaderBoardItem.GetComponentInChildren<Text>().text = highscore[i].ToString();
        }
    }

    private void Update()
    {
    }

    public void SaveScore(int Score)
    {
        // Index 0 is the best score because the list is kept in descending order. With [50, 30], a
        // score of 60 is a new best and 40 is not.
        if(m_HighScore.Count == 0 || Score > m_HighScore[0])
        {
            Debug.Log("New High Score! " + Score);
        }
        else
        {
            Debug.Log("Score: " + Score);
        }

        m_HighScore.Add(Score);
        // Comparing y to x sorts in descending order, so adding 40 to [50, 30] gives [50, 40, 30].
        m_HighScore.Sort((int x, int y) => { return y.CompareTo(x); });
        PlayerPrefsX.SetIntArray("HighScore", m_HighScore.ToArray());
    }
}
