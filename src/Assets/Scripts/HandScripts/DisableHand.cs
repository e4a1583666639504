/*
 * Activates this hand object only while its SteamVR pose has a device; OnConnectedChanged applies
 * later connection changes.
 */
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;

public class DisableHand : MonoBehaviour
{
    void Start()
    {
        // A device index of -1 deactivates the object at start.
        int deviceIndex = GetComponent<SteamVR_Behaviour_Pose>().GetDeviceIndex();
        SetHandActive(deviceIndex != -1);
    }
    void Update()
    {
    }

    public void OnConnectedChanged(SteamVR_Behaviour_Pose pose, SteamVR_Input_Sources sources, bool active)
    {
        SetHandActive(active);
    }
    
    private void SetHandActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
