/*
 * Counts down and then presses a start button when the program was launched with "--autostart" and
 * AutoStartEnabled is set; an integer argument right after the flag gives the delay in seconds.
 * Start reads the arguments, wires the button and shows the wait canvas. Update shows the
 * remaining time and fills a clockwise image. Any press of the button, manual or automatic, sets
 * _startTriggered and hides the canvas, which ends the countdown.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatientManager_AutoStart_Exercice : MonoBehaviour
{
    public bool AutoStartEnabled = false;
    public bool simulateGPV3 = false;
    public Button startButton;

    [Header("Wait canvas")]
    public GameObject canvas; 
    public Text timeBeforeStartText;
    public Image timerClockwise;

    /// <summary>
    /// Both arg_ fields are static and shared by every instance, so a delay parsed by an earlier
    /// instance stays in place if the next argument is missing or not an integer.
    /// </summary>
    private static bool arg_autostart; 
    private bool _startTriggered;
    private static float arg_autostartTimer;
    private float _elapsedTime;

    private void Start()
    {
        canvas.SetActive(false);
        arg_autostart = Environment.GetCommandLineArgs().ToList().Contains("--autostart");

        if (startButton != null)
        {
            startButton.onClick.AddListener(() =>
            {
                 _startTriggered = true;   
                 canvas.SetActive(false);
            });
        }

        if (arg_autostart && AutoStartEnabled)
        { 
            var inx_autostart = Environment.GetCommandLineArgs().ToList().IndexOf("--autostart");
            var arguments = Environment.GetCommandLineArgs();
            if (inx_autostart >= 0 && inx_autostart + 1 < arguments.Length)
            {
                if (int.TryParse(arguments[inx_autostart + 1], out int result))
                {
                    arg_autostartTimer = result;
                }
                Debug.Log("Autostart timer set to " + arg_autostartTimer);
            }
            // The wait canvas appears only for a positive delay; with a delay of 0 the button is
            // pressed on the first Update.
            canvas.SetActive(arg_autostartTimer > 0);
        }
    }

    private void Update()
    {
        if (arg_autostart && AutoStartEnabled && !_startTriggered)
        {
            
            if (_elapsedTime >= arg_autostartTimer)
            {
                Debug.Log("Autostart triggered !");
                startButton.onClick.Invoke();
            }

            // Clamped at zero so the display never goes negative once the delay has passed.
            float secs = Mathf.Max(arg_autostartTimer - _elapsedTime, 0);
        
            // Seconds are shown large and tenths small: 4.37 seconds left shows "4" followed by
            // ",3".
            timeBeforeStartText.text = "<size=200>" + Mathf.Floor(secs).ToString("F0") + "</size>"
                + "<size=50>," + ((int)((secs - Mathf.Floor(secs)) * 10)).ToString("D1") + "</size>"; 
            // Skipped for a zero delay, where the division would have no meaning.
            if (arg_autostartTimer != 0)
            {
                timerClockwise.fillAmount = _elapsedTime / arg_autostartTimer;
            }
            _elapsedTime += Time.deltaTime;
        }
    }
}
