/*
 * Team select: stores the picked team in id_team (reset to 0 on entry), which Shop and ArmyInit
 * read to choose prefab and sprite sets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectTeam : MonoBehaviour
{
    void Start()
    {
        PlayerPrefs.SetInt("id_team", 0);
    }

    public void Select(int id)
    {
        PlayerPrefs.SetInt("id_team", id);
    }

    public void PlayGame()
    {
        SceneManager.LoadScene("Shop");
    }

    public void BackMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
