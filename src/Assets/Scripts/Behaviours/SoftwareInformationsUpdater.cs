/*
 * Keeps the main menu's software logo in step with the I2 Localization language each frame, in the
 * editor too. It picks the French logo when the language name is "french" in any letter case and
 * the English one otherwise, and skips the update if either reference is missing.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SoftwareInformations))]
[ExecuteInEditMode]
public class SoftwareInformationsUpdater : MonoBehaviour
{
    [SerializeField] private LorreNix.Menu.MainMenu _mainMenu;
    // Text component linked to the UDI to display
    [SerializeField][Tooltip("The text component containing the UDI")] private Text _udi;

    private SoftwareInformations _softwareInformations;

    private void Awake()
    {
        _softwareInformations = GetComponent<SoftwareInformations>();
    }

    private void Update()
    {
        if (_mainMenu && _softwareInformations)
        {
            _mainMenu.softwareLogo = LocalizationManager.CurrentLanguage.ToLower() == "french" ? _softwareInformations.softwareLogo_FR : _softwareInformations.softwareLogo_EN;
        }
    }

    private void UpdateValues()
    {
    }
}
