using UnityEngine;
using UnityEngine.UI;

public class TimeSpecial : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // An elapsed time of zero shows "--" in place of a number.
        if(Variables.timeSpecialElapsed == 0)
        {
            GetComponent<Text>().text = "--";
            return;
        }

        // Shows the time remaining, valueTimer minus elapsed, rounded to a whole number by F0.
        GetComponent<Text>().text = (Variables.valueTimer - Variables.timeSpecialElapsed).ToString("F0");
    }
}
