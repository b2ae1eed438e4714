/*
 * Preloads a configured scene on start with activation held back, so a later parameterless
 * GoToSceneByName call switches to it at once, while passing a name loads that scene after it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToScene : MonoBehaviour
{

    public string nextSceneName;
    AsyncOperation asyncSceneLoad;


    void Start()
    {
        if (nextSceneName != string.Empty)
        {
            asyncSceneLoad = SceneManager.LoadSceneAsync(nextSceneName);
            asyncSceneLoad.allowSceneActivation = false;
        }
    }

    void Update()
    {

    }


    public void GoToSceneByName(string sceneName = "")
    {        
        if (sceneName == string.Empty)
        {
            asyncSceneLoad.allowSceneActivation = true;
        }
        else
        {
            // A held preload stalls every load queued behind it, so it is let through first.
            if (asyncSceneLoad != null) asyncSceneLoad.allowSceneActivation = true;
            SceneManager.LoadScene(sceneName);
        }
    }
}
