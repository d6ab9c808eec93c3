/*
 * Buttons load the Environment scene or quit; in the editor, where Application.Quit does nothing,
 * the log line shows the call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartMenu : MonoBehaviour
{
    public void PlayGame()
    {
        SceneManager.LoadScene("Environment");
    }

    public void QuitGame()
    {
        Debug.Log("Quit");
        Application.Quit();
    }
}
