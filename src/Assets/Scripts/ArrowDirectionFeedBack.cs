/*
 * Shows a left or right arrow pointing toward a followed target when the target lies more than
 * Variables.fov degrees away from the VR camera's horizontal view direction, and hides both arrows
 * otherwise. Each frame the angle is measured in the x-z plane. The arrow field remembers which
 * arrow is showing, so the arrows are toggled only when the side changes.
 */
using TMPro;
using UnityEngine;

public class ArrowDirectionFeedBack : MonoBehaviour
{
    [SerializeField]
    private GameObject _rightArrow;
    [SerializeField]
    private GameObject _leftArrow;

    private GameObject _followingTarget;

    private GameObject _VRCamera;

    /// <summary>
    /// 0 means no arrow is shown, 1 means the left arrow and 2 the right arrow.
    /// </summary>
    private int arrow;

    // Start is called before the first frame update
    void Start()
    {
        _VRCamera = GameObject.Find("VRCamera");
        DisableAll();
    }

    // Update is called once per frame
    void Update()
    {
        // Cancels the parent's world z rotation so the arrows keep a fixed roll whatever the
        // parent's roll.
        transform.localRotation = Quaternion.Euler(0, 0, -transform.parent.rotation.eulerAngles.z);
        if (_followingTarget == null || !Variables.showArrowDirection)
        {
            DisableAll();
            return;
        }

        Vector3 cameraForward = _VRCamera.transform.forward;
        Vector3 direction = _followingTarget.transform.position - _VRCamera.transform.position;

        Vector2 flatCameraForward = new Vector2(cameraForward.x, cameraForward.z);
        Vector2 flatDirection = new Vector2(direction.x, direction.z);
        
        float angleToPoint = Vector2.SignedAngle(flatCameraForward, new Vector2(0, 1));
        float angleFromPointToForward = Vector2.SignedAngle(new Vector2(0, 1), flatDirection);
        float angle = Vector2.Angle(flatCameraForward, flatDirection);

        // The two signed angles add up to the signed angle from camera forward to the target;
        // DeltaAngle folds that sum into -180..180, and a positive result is counterclockwise,
        // which is to the left. Example: forward (0,1) and target offset (-1,1) give 0 + 45 = 45,
        // so the left arrow shows if 45 exceeds fov.
        if (Mathf.DeltaAngle(0, angleToPoint+angleFromPointToForward) > 0 && angle > Variables.fov)
        {
            ShowLeft();
        } else if (angle > Variables.fov)
        {
            ShowRight();
        } else
        {
            DisableAll();
        }
    }

    public float det(Vector3 a, Vector3 b, Vector3 c)
    {
        return (b.x - a.x) * (c.z - a.z) - (b.z - a.z) * (c.x - a.x);
    }

    public void SetFollowTarget(GameObject t)
    {
        _followingTarget = t;
    }

    public void ShowLeft()
    {
        if (arrow == 1)
        {
            return;
        }

        DisableAll();
        arrow = 1;
        _leftArrow.SetActive(true);
    }

    public void ShowRight()
    {
        if (arrow == 2)
        {
            return;
        }
        DisableAll();
        arrow = 2;
        _rightArrow.SetActive(true);
    }


    private void DisableAll()
    {
        arrow = 0;
        _rightArrow.SetActive(false);
        _leftArrow.SetActive(false);
    }
}
