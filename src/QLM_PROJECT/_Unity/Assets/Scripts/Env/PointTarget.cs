/*
 * Draws a translucent teal sphere of radius one at this object's position in the scene view.
 */
using UnityEngine;

public class PointTarget : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = new Color32(0, 128, 128, 128);
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
