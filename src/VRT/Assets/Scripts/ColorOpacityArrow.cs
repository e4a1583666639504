using UnityEngine;
using UnityEngine.UI;

public class ColorOpacityArrow : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Color origin = GetComponent<RawImage>().color;
        // The alpha is copied every frame. Color is a struct, so the change must be written back.
        origin.a = Variables.arrowDirection;
        GetComponent<RawImage>().color = origin;    
    }
}
