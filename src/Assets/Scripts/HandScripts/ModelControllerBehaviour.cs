/*
 * Hides this controller model the first frame its parent Hand holds any attached object; nothing
 * here shows it again.
 */
using UnityEngine;

public class ModelControllerBehaviour : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        if(transform.parent.GetComponent<Valve.VR.InteractionSystem.Hand>().AttachedObjects.Count > 0)
        {
            gameObject.SetActive(false);
        }
    }
}
