/*
 * Skips a menu when the program was launched with "--gpv3" and SkipMenuEnabled is set, by pressing
 * the start buttons after WaitFrameCount frames. Awake enables the marker image and adds a
 * listener to each start button that sets _startTriggered. Start reads the argument and hides the
 * image unless menu skipping applies. Update counts frames, then invokes the onClick of each
 * active button; the listener set in Awake raises the flag, which stops further presses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatientManager_AutoStart_Menu : MonoBehaviour
{
    public bool SkipMenuEnabled = true;
    public bool debug_simulateGPv3Args = false;

    public int WaitFrameCount = 3;
    public Button startButton;
    public List<Button> startButtonList = new List<Button>();

    private Image _autoStartImage; // used for GPv3 interpreter to know we call script (not shown for patients)
    private static bool arg_gpv3; // Set from GPv3 interpreter arguments when this scene is started
    private bool _startTriggered; // Avoid start this exercice multiple times
    private int _frameCount; // A delay to avoid errors on exercice start

    private void Awake()
    {
        // The image is switched on here and switched off again in Start unless menu skipping
        // applies, so it stays visible only in that case.
        _autoStartImage = GetComponent<Image>();
        if (_autoStartImage != null)
            _autoStartImage.enabled = true;

        if (startButton)
        {
            startButton.onClick.AddListener(() =>
            {
                _startTriggered = true;
            });
        }

        // Listeners go only to list buttons that are already active in the hierarchy at Awake.
        foreach (var startButton in startButtonList)
        {
            if (startButton != null && startButton.gameObject.activeInHierarchy)
            {
                startButton.onClick.AddListener(() =>
                {
                    _startTriggered = true;
                });
            }
        }

    }

    private void Start()
    {
        arg_gpv3 = Environment.GetCommandLineArgs().ToList().Contains("--gpv3");

        if (arg_gpv3 && SkipMenuEnabled)
        {
            Debug.Log("Skip menu required.");

            // Returning here leaves the marker image enabled.
            return;
        }

        if (_autoStartImage != null)
            _autoStartImage.enabled = false;
    }

    private void Update()
    {      
        if(!_startTriggered)
        {     
            if(arg_gpv3 && SkipMenuEnabled)
            { 
                // With WaitFrameCount at 3, the first three Updates raise the counter to 3 and the
                // fourth Update presses the buttons.
                if (_frameCount >= WaitFrameCount)
                {                
                    Debug.Log("[GPV3] Menu : AutoStart triggered");
                    // Only buttons active at this moment are pressed, both the single button and
                    // every button in the list.
                    if (startButton != null && startButton.gameObject.activeInHierarchy)
                    {
                        startButton.onClick.Invoke();
                    }
                    foreach (var startButton in startButtonList)
                    {
                        if (startButton != null && startButton.gameObject.activeInHierarchy)
                        {
                            startButton.onClick.Invoke();
                        }
                    }
                }
                else
                {
                    _frameCount++;
                }
            }
        }
    }

}
