using UnityEngine;
using UnityEngine.UI;

public class ScoreTextSign : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Rewritten every frame, so the sign always mirrors userScore.
        this.GetComponent<Text>().text = Variables.userScore.ToString();
    }
}
