/*
 * Holds match state that survives scene loads: the shop's purchases as parallel type and position
 * lists, the live bots of each side, and three coin counters. Start loads saved coins with a floor
 * of 50.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    private static GameController instance;

    public static GameController Instance
    {
        get => instance;
        set => instance = value;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// posArmy[i] is the slot position for the unit type typeArmy[i].
    /// </summary>
    public List<Vector3> posArmy;
    public List<int> typeArmy;
    public List<Bot> bots;

    public List<Bot> enemyBots;

    public int coinsGl = 100;
    public int coinsBuying = 0;
    public int coinsEnemy = 0;

    void Start()
    {
        DontDestroyOnLoad(gameObject);

        typeArmy = new List<int>();
        posArmy = new List<Vector3>();
        enemyBots = new List<Bot>();
        bots = new List<Bot>();
        coinsGl = PlayerPrefs.GetInt("coins");
        // A stored value below 50 is raised to 50.
        if(coinsGl < 50)
        {
            coinsGl = 50;
        }
    }
}
