using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerDontDestroy : MonoBehaviour
{

    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded; //Called when the scene is loaded, avoid multiple instances of player.

    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) //Si on est dans la scène 0 = start game.
    {
        // Loading build index 0 destroys this object and the object named Player, so player
        // instances do not pile up.
        if (scene.buildIndex == 0)
        {
            if (this != null)
            {
                Destroy(gameObject);
            }
            if (GameObject.Find("Player") != null)
            {
                Destroy(GameObject.Find("Player"));
            }
        }
    }
}
