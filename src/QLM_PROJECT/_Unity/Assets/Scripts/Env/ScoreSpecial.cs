using UnityEngine;
using UnityEngine.UI;

public class ScoreSpecial : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        // Updated every frame as whole-number text.
        GetComponent<Text>().text = Variables.specialScore.ToString("F0");
    }
}
