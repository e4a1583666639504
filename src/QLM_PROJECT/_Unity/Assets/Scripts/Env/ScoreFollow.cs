/*
 * At start, when the timer is turned off, hides every time UI element. It then moves all score
 * elements to one shared height, so the score takes up the space the hidden timer leaves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScoreFollow : MonoBehaviour
{
    [SerializeField]
    List<RectTransform> _timeObjects = new List<RectTransform>();
    [SerializeField]
    List<RectTransform> _scoreObjects = new List<RectTransform>();
    void Start()
    {
        Debug.Log($"Variables.wantTimer = {Variables.wantTimer}");
        if (!Variables.wantTimer)
        {
            foreach(GameObject gameObject in _timeObjects.Select(rectTransform => rectTransform.gameObject))
            {
                gameObject.SetActive(false);
            }
            // The shared height is the mean of the first time element's y and the first score
            // element's y, for example 40 and 0 give 20; First throws if either list is empty.
            float average = new float[] {
                _timeObjects.First().anchoredPosition.y,
                _scoreObjects.First().anchoredPosition.y }.Average();
            foreach(RectTransform rectTransform in _scoreObjects)
            {
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, average);
            }
        }
    }

    void Update()
    {

    }
}
