/*
 * Every frame, fills the score panel from the counters in Variables, and spawns floating score
 * labels in front of the player when a score is reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public GameObject scoreObject;
    public GameObject player;

    [Header("Score panel fields")]
    public Text scoreText;
    public Text accuracyText;
    public Text reactionTimeText;

    [Header("GP hidden fields")]
    public Text gpScoreText;

    public SpawnerManager spawnerManager;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Success percentage over all shot outcomes: 3 hits, 1 missed target and 1 missed arrow
        // give 3 / 5 * 100 = 60. Before any shot the division is 0 / 0, which is NaN, and the
        // label keeps its old text.
        float finalScore = Variables.nbSucceedTarget / ((float)Variables.nbMissedTarget + Variables.nbSucceedTarget + Variables.nbMissedArrow) * 100;
        if (!float.IsNaN(finalScore))
        {
            scoreText.text = finalScore.ToString("F0");
            gpScoreText.text = scoreText.text;
        }

        if (!float.IsNaN(Variables.averageAccuracy))
        {
            accuracyText.text = (Variables.averageAccuracy * 100).ToString("F0");
        }

        if (!float.IsNaN(Variables.averageReactionTime))
        {
            // The average is stored in milliseconds and shown in seconds with one decimal, so 1340
            // becomes "1.3".
            reactionTimeText.text = (Variables.averageReactionTime / 1000.0f).ToString("F1");
        }
    }

    /// <summary>
    /// Ignored unless the spawner has started. The score is truncated to int, and userScore never
    /// drops below 0. The label is moved 2 units back toward the player and scaled by 0.3 times its
    /// distance, so a hit 10 units away is drawn three times larger.
    /// </summary>
    public void SpawnScoreOnPosition(Vector3 position, float score)
    {
        if (!spawnerManager.IsStarted)
        {
            return;
        }

        Debug.Log("Score : " + score);
        Variables.userScore += (int)score;
        GameObject goScore = Instantiate(scoreObject);
        goScore.BroadcastMessage("ChangeTextScore", (int)score);
        goScore.transform.position = position;
        goScore.transform.forward = (position - player.transform.position).normalized;
        goScore.transform.position -= goScore.transform.forward * 2f;
        goScore.transform.localScale *= (player.transform.position - position).magnitude * .3f;
    }
}
