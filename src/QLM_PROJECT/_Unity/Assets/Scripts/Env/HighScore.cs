/*
 * Every frame, writes the stored high score with no decimals into this object's UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScore : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        GetComponent<Text>().text = Variables.highScore.ToString("F0");
    }
}
