/*
 * Keeps its object alive across scene loads until the scene with build index 2 loads, then
 * unsubscribes and destroys it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingObject : MonoBehaviour
{

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == 2)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Destroy(gameObject);
        }
    }
}
