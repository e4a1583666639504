/*
 * Each frame, pushes the first child out by distance along that child's world forward, set as its
 * local position, and draws a small purple gizmo sphere.
 */
using UnityEngine;

public class TrackerBehaviour : MonoBehaviour
{
    public Vector3 rotation = Vector3.zero;
    public float distance;


    void Start()
    {
    }

    void Update()
    {
        
        GameObject head = transform.GetChild(0).gameObject;
        // Requires at least one child, or GetChild(0) throws.
        head.transform.localPosition = head.transform.forward * distance;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color32(128, 0, 128, 128);
        Gizmos.DrawSphere(transform.position, 0.01f);
    }
}
