using UnityEngine;

/// <summary>
/// Set the color and percentage of the jauge, change the color of the arrow if needed.
/// </summary>
public class JaugeBehaviour : MonoBehaviour
{
    /// <summary>
    /// jauge plane where we store the y.
    /// </summary>
    [SerializeField] private GameObject jaugePlane;
    
    /// <summary>
    /// Color of the jauge, and animation used when charging.
    /// </summary>
    [SerializeField] private GameObject jaugeColor;

    /// <summary>
    /// Jauge material.
    /// </summary>
    [SerializeField] private Material jaugeMaterialRes;

    /// <summary>
    /// Default arrow material, copied when the arrow is updated.
    /// </summary>
    [SerializeField] private Material _arrowMaterial;

    /// <summary>
    /// Color when the arrow is at full power.
    /// </summary>
    public Color arrowColorWhenMax;

    private GameObject _lastArrow;

    private Material _jaugeMaterial;
    
    #region MonoBehaviors

    private const float minimumScale = 0;
    private const float maximumScale = 0.99f;
    /// <summary>
    /// Runs before Start, so every arrow material copied later starts out white.
    /// </summary>
    private void Awake()
    {
        //When the arrow is in the preparation state.
        _arrowMaterial.SetColor("_Color", new Color(1f, 1f, 1f));
    }
    private void Start()
    {
        // Per-instance copy, so the texture offset set below does not change the shared material
        // asset.
        _jaugeMaterial = new Material(jaugeMaterialRes);
        jaugeColor.GetComponent<Renderer>().material = _jaugeMaterial;
        SetGauge(0f);


    }

    private void Update()
    {
    }

    #endregion

    /// <summary>
    /// Set the infos on the jauge
    /// </summary>
    /// <param name="percent"> Parameter in percent, it's a float</param>
    /// <param name="arrow"> Gameobject that is the arrow, default is null.</param>
    public void SetGauge(float percent, GameObject arrow = null)
    {
        //Faire que l'arrow soit une copie de la matière arrow
        if (arrow != _lastArrow && arrow != null)
        {
            // Each new arrow gets its own material copy once, so later colour changes affect only
            // that arrow.
            _lastArrow = arrow;
            arrow.GetComponent<Renderer>().material = new Material(_arrowMaterial);
        }
        // Lerp clamps percent to 0..1: 0.5 gives a depth scale of 0.495, and anything above 1
        // stays at 0.99.
        float scaleY = Mathf.Lerp(minimumScale, maximumScale, percent);
        jaugePlane.transform.localScale = new Vector3(1, 1, scaleY);
        
        _jaugeMaterial.mainTextureOffset = new Vector2(1, scaleY);
        
        if (arrow == null || !Variables.showArrowFeedback) return;
        // Only a full charge (percent 1 or more) switches to the max colour; anything less resets
        // to white.
        if(percent >= 1)
        {
            arrow.GetComponent<Renderer>().material.SetColor("_Color", arrowColorWhenMax);
        }
        else
        {
            arrow.GetComponent<Renderer>().material.SetColor("_Color", new Color(1f, 1f, 1f));
        }
    }
}
