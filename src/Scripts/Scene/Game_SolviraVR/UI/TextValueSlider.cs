using UnityEngine;
using UnityEngine.UI;

public class TextValueSlider : MonoBehaviour
{
    public Slider slider;
    public string endOfText = "";
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Shows the raw slider value plus the suffix, with no rounding.
        this.GetComponent<Text>().text = slider.value + endOfText;
    }
}
