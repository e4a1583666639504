/*
 * Places copies of landMarkModel under this object's first child, mapping a position given as
 * offsets around zero to UI anchor coordinates with x mirrored. ClearPoints destroys every object
 * in the scene tagged PointTarget.
 */
using UnityEngine;

public class TargetReceiver : MonoBehaviour
{
    [SerializeField]
    private GameObject landMarkModel;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddPoint(Vector3 pos)
    {
        GameObject go = GameObject.Instantiate(landMarkModel, transform.GetChild(0));
        pos = pos + new Vector3(0.5f, 0.5f);
        // Example: pos (0.2,-0.1) shifts to (0.7,0.4) and becomes the anchor (0.3,0.4); equal
        // anchors pin the point there.
        Vector2 newCoord = new Vector2(1.0f - pos.x, pos.y);
        go.GetComponent<RectTransform>().anchorMax =
        go.GetComponent<RectTransform>().anchorMin = newCoord;
    }

    public void ClearPoints()
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("PointTarget"))
        {
            GameObject.Destroy(go);
        }
    }
}
