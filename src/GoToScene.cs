/*
 * Preloads a configured scene on start with activation held back, so a later parameterless
 * GoToSceneByName call switches to it at once, while passing a name loads that scene directly.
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
            SceneManager.LoadScene(sceneName);
        }
    }
}
