/*
 * Copies softwareLogo into the logo image each frame; LoadScene passes its index directly to
 * SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    public class MainMenu : MonoBehaviour
    {
        public Sprite softwareLogo;
        [SerializeField] private Image logo;

        void Update()
        {
            logo.sprite = softwareLogo;
        }

        public void LoadScene(int sceneIndex)
        {
            SceneManager.LoadScene(sceneIndex);
        }
    }
}
