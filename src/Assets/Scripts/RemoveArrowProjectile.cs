/*
 * Destroys any projectile-tagged object that collides with this one, 0.1 seconds after contact.
 */
using UnityEngine;

public class RemoveArrowProjectile : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("projectile"))
        {
            Destroy(collision.gameObject, 0.1f);
        }
    }
}
