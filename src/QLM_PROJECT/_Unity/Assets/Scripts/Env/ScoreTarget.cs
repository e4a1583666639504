/*
 * Turns an arrow's contact point on a target face into a normalised offset from the parent sphere
 * collider's centre. The offset is sent to the shared TargetReceiver when feedback is on, and a
 * score between 0.1 and 1 is sent to the parent hierarchy through SetScore. Start needs an object
 * named TargetReceiver and a SphereCollider on the parent.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;

public class ScoreTarget : MonoBehaviour
{
    TargetReceiver targetReceiver;
    [SerializeField]
    private bool hasFeedBack = true;
    SphereCollider radiusInfo;
    // Start is called before the first frame update
    void Start()
    {
        targetReceiver = GameObject.Find("TargetReceiver").GetComponent<TargetReceiver>();
        radiusInfo = transform.parent.GetComponent<SphereCollider>();
        Vector3 min = GetComponent<Renderer>().bounds.min;
        min.z = 0;
        Vector3 max = GetComponent<Renderer>().bounds.max;
        max.z = 0;

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponent<Arrow>())
        {
            // The contact is moved into the parent's local space, re-centred on the collider,
            // divided by the diameter and flattened on z. A hit at the rim therefore has a
            // magnitude of about 0.5.
            Vector3 contactPoint = transform.parent.InverseTransformPoint(collision.GetContact(0).point);
            contactPoint -= radiusInfo.center;
            contactPoint /= radiusInfo.radius * 2;
            contactPoint.z = 0;
            if (hasFeedBack)
                targetReceiver.AddPoint(contactPoint);

            // Score is 1 minus twice the magnitude. Example: an offset of 0.2 gives 0.6, while any
            // hit at 0.45 or further out is held at the 0.1 floor.
            SendMessageUpwards("SetScore", Mathf.Clamp(1 - (contactPoint.magnitude * 2f), 0.1f, 1f));
        }
    }
}
