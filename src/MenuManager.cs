/*
 * Button handlers that load scenes by name or show the loading text; each scene name must be in
 * the build.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public GameObject txtLoad;

    public void PlayGame()
    {
        SceneManager.LoadScene("SelectTeam");
    }

    public void ExitShop()
    {
        SceneManager.LoadScene("Game");
    }

    public void ShowText()
    {
        txtLoad.SetActive(true);
    }

    public void BackSelectTeam()
    {
        SceneManager.LoadScene("SelectTeam");
    }
}
