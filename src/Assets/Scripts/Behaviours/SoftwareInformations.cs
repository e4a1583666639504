using UnityEngine;

/// <summary>
/// Holds two sprites only; no code here picks between them.
/// </summary>
public class SoftwareInformations : MonoBehaviour
{
    public Sprite softwareLogo_FR;
    public Sprite softwareLogo_EN;
}
