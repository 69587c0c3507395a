/*
 * Button handlers that either quit the application or load the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIButtonQuitApp : MonoBehaviour
{

    // Methods

    public void OnClicked()
    {
        Application.Quit();
    }

    public void OnBackToMenu()
    {
        SceneManager.LoadScene("S_Menu");
    }
}
