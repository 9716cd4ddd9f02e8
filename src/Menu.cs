/*
 * Menu scene setup: destroys the persistent music object and clears the chosen team.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    void Awake()
    {
        if (Music.Instance != null)
            Destroy(Music.Instance.gameObject);
    }

    void Start()
    {
        PlayerPrefs.DeleteKey("id_team");
    }
}
