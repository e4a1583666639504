using UnityEngine;
using UnityEngine.UI;

public class TextScoreBehaviour : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Reached through BroadcastMessage from ScoreManager. Positive values get "+" and green. Zero
    /// and negative values show as is, in red, so 0 shows "0" red.
    /// </summary>
    public void ChangeTextScore(int s)
    {
        if(s > 0)
        {
            this.GetComponent<Text>().text = "+" + s;
            this.GetComponent<Text>().color = Variables.colorGreen;
        } else
        {
            this.GetComponent<Text>().text = s.ToString();
            this.GetComponent<Text>().color = Variables.colorRed;
        }
    }
}
