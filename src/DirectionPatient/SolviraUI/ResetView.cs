/*
 * Recenters a seated VR view by turning and moving the camera rig relative to the tracked camera.
 * It runs when Recenter is called or when C or joystick button 7 is pressed. A static instance
 * points to the first ResetView awakened, and later duplicates remove their own component. Each
 * request waits for the end of the frame, then adjusts the rig and raises HasRecentered.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class ResetView : MonoBehaviour
{

    public static ResetView instance;
    
    [SerializeField] private Transform steamCamera;
    [SerializeField] private Transform cameraRig;

    [SerializeField] private UnityEvent HasRecentered;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

        }
        else
        {
            Destroy(this);
        }
    }

    void Start()
    {

    }

    public void Recenter()
    {
        StartCoroutine(CallRecenter());
    }

    void Update()
    {
        // Reset.
        if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7"))
        {
            StartCoroutine(CallRecenter());
        }
    }

    public IEnumerator CallRecenter()
    {
        yield return new WaitForEndOfFrame();

        ResetSeatedPos();
    }

    private void ResetSeatedPos()
    {
        if (steamCamera != null && cameraRig != null)
        {
            // The yaw is read before the rig turns, while offsetPos is measured after the turn, so
            // the position step works on the already rotated rig.
            float offsetAngle = steamCamera.rotation.eulerAngles.y;
            cameraRig.Rotate(0f, -offsetAngle, 0f);
            Vector3 offsetPos = steamCamera.position - cameraRig.position;
            float height = steamCamera.position.y;
            // The horizontal offset is cancelled and the height is kept: with the camera at (1,
            // 1.2, 2) and the rig at the origin, the rig moves to (-1, 0, -2).
            cameraRig.position = -offsetPos + Vector3.up * height;

            HasRecentered.Invoke();

            Debug.Log("Seat recentered!");
        }
        else
        {
            Debug.Log("Error: SteamVR objects not found!");
        }
    }
}
