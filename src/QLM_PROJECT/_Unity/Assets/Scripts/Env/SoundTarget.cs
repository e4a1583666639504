/*
 * Plays the assigned sound whenever an object tagged projectile collides with this one.
 */
using UnityEngine;

public class SoundTarget : MonoBehaviour
{
    [SerializeField]
    AudioSource sound;
    private void Start()
    {
        
    }
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("projectile"))
        {
            sound.Play();
        }
    }
}
