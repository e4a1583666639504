/*
 * At start, checks for a SpecialTarget on this object or any parent. If one is found, it clones
 * the score-follow prefab under the same parent and copies this object's local position, rotation
 * and scale onto the clone, so the clone sits exactly where this object sits.
 */
using UnityEngine;

public class PositionScoreSpecial : MonoBehaviour
{
    [SerializeField]
    private GameObject _scoreFollow;
    void Start()
    {
        if (GetComponentInParent<SpecialTarget>())
        {
            GameObject scoreTarget = Instantiate(_scoreFollow, transform.parent);
            scoreTarget.transform.localPosition = transform.localPosition;
            scoreTarget.transform.localRotation = transform.localRotation;
            scoreTarget.transform.localScale = transform.localScale;
        }
    }

    void Update()
    {
        
    }
}
