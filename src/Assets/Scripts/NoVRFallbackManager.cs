/*
 * Waits until the end of the first frame, then activates the assigned SteamVR object if it is
 * inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoVRFallbackManager : MonoBehaviour
{
    [SerializeField] private GameObject _steamVRObjects;

    private void Start()
    {
        StartCoroutine(ForceActive());
    }

    IEnumerator ForceActive()
    {
        yield return new WaitForEndOfFrame();
        if (!_steamVRObjects.activeSelf)
        {
            _steamVRObjects.SetActive(true);
        }
    }
}
