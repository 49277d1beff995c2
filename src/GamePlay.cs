using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the match's score and, at game over, counts the match on this device and saves the result:
/// to the player's data and the leaderboard when signed in ("pId" stored), else to the device's data.
/// </summary>
public class GamePlay : MonoBehaviour
{
    public static GamePlay instance;

    public Text scoreText;

    public GameObject gameOverPanel;

    int score;

    void Awake()
    {
        instance = this;
    }

    public void OnScoreUpdated(int points)
    {
        score += points;
        scoreText.text = score.ToString();
    }

    public void OnGameOver()
    {
        gameOverPanel.SetActive(true);
        int matchesPlayed = PlayerPrefs.GetInt("matchesPlayed", 0) + 1;
        PlayerPrefs.SetInt("matchesPlayed", matchesPlayed);
        AWSServicesInitializerScript aws = AWSServicesInitializerScript._instance;
        if (PlayerPrefs.HasKey("pId"))
        {
            string id = PlayerPrefs.GetString("pId");
            aws.updatePlayerDataSigned(id, score, matchesPlayed);
            aws.updateLeaderBoardData(id, score, matchesPlayed, PlayerPrefs.GetString("userName"));
        }
        else
        {
            aws.updatePlayerData(Controller.DeviceID, score, matchesPlayed);
        }
    }
}
