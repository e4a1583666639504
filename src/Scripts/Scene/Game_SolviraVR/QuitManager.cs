/*
 * Ends the application through Application.Quit whenever Quit runs.
 */
using UnityEngine;

public class QuitManager : MonoBehaviour
{
    public void Quit()
    {
        Application.Quit();
    }
}
