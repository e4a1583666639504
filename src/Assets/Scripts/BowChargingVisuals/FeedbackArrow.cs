/*
 * Shows this marker mesh once the parent Arrow is fixed and Variables.showArrowOnTargetFeedBack is
 * on, and hides it when that flag is off. While visible, it is scaled so it keeps a constant
 * apparent size as seen from the Player.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;

public class FeedbackArrow : MonoBehaviour
{
    private Arrow _arrow;
    private GameObject _player;
    const float _alpha = 10f;
    void Start()
    {
        _arrow = transform.parent.gameObject.GetComponent<Arrow>();
        _player = GameObject.Find("Player");
    }

    void Update()
    {
        if (GetComponent<MeshRenderer>().enabled == false && _arrow.isFixed && Variables.showArrowOnTargetFeedBack)
        {
            GetComponent<MeshRenderer>().enabled = true;
        }
        if(Variables.showArrowOnTargetFeedBack == false && GetComponent<MeshRenderer>().enabled == true)
        {
            GetComponent<MeshRenderer>().enabled = false;
        }
        if(GetComponent<MeshRenderer>().enabled == true)
        {
            float d = (_player.transform.position - transform.position).magnitude; //distance sous forme vectorielle entre les deux points.
            // Example: at distance 5, 2*tan(10°)*5 ≈ 1.76 world units.
            float dTan = 2 * Mathf.Tan(Mathf.Deg2Rad * _alpha) * d;
            Vector3 newScale = _arrow.transform.lossyScale;
            // Dividing by the arrow's lossyScale cancels the parent's scale, so the world size
            // matches dTan.
            transform.localScale = new Vector3(dTan/newScale.x, dTan/ newScale.y, dTan/ newScale.z);
        }
    }
}
