using UnityEngine;
using LorreNix.TrackerManager;

public class DebugTracker : MonoBehaviour
{
    #region MonoBehaviors

    void Start() //Triggered at the Start of the playback
    {
        
    }
    void Update() // Update is called once per frame
    {
        
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws a one-unit blue line along the tracker's forward axis in the Scene view.
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
    }

    #endregion
}
