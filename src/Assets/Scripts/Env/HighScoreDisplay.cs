/*
 * Shows the target object at start only when a positive high score is stored.
 */
using UnityEngine;

public class HighScoreDisplay : MonoBehaviour
{
    public GameObject target;
    void Start()
    {
        target.SetActive(Variables.highScore > 0);
    }
}
