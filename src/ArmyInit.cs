/*
 * Builds both armies when the battle scene starts and then watches for the end of the fight. Start
 * spawns a player bot for each unit the shop recorded in GameController's parallel
 * typeArmy/posArmy lists, summing their points and max HP. It then spends those same points on
 * randomly picked enemy units laid out in a grid, adding each unit's price to coinsEnemy. Bots
 * lower curPlayerHp and curEnemyHp as they attack. Update redraws the two health bars every 0.1 s;
 * once a side reaches zero it freezes the other side's bots and calls UIController's Lose or Win
 * two seconds later. Random ambient clips play until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmyInit : MonoBehaviour
{
    public GameObject[] playerArmy;
    public GameObject[] enemyArmy;
    /// <summary>
    /// Added to a unit type to pick the chosen team's prefab set, e.g. type 2 with team 1 spawns
    /// playerArmy[7].
    /// </summary>
    int dinoPl; // if id_team == 1 dinoPl = 5;
    int type;
    /// <summary>
    /// Point value of the player's army, spent back down to buy the enemy army, so it ends near
    /// zero after Start.
    /// </summary>
    public int armyPoints;
    /// <summary>
    /// Next enemy spawn position; dz steps down per unit and wraps to start a new column.
    /// </summary>
    float dx;
    float dz;
    public Image fillPlayer;
    public Image fillEnemy;
    public UIController ui;
    public AudioClip[] clips;
    private AudioSource source;
    public bool isDeath = false;
    bool isOff = false;
    float timeSound;
    /// <summary>
    /// Side totals that Bot.Attack lowers by each hit's attack force, so they track damage dealt
    /// rather than the live bots' summed hp.
    /// </summary>
    public float curEnemyHp;
    public float curPlayerHp;
    /// <summary>
    /// Denominators for the health bar fills, fixed once Start has built both armies.
    /// </summary>
    float maxEnHP;
    float maxPlHP;
    int dinoEnemy = 0;

    private static ArmyInit instance;
    float timer;
    public static ArmyInit Instance
    {
        get => instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Menu music is silenced during battle; Shop unmutes it again.
        Music.Instance.source.mute = true;
        source = GetComponent<AudioSource>();
        timeSound = 1;

        if (PlayerPrefs.GetInt("id_team") == 1)
        {
            dinoPl = 5;
            dinoEnemy = 5;
        }

        // The first health bar and outcome check happens after one second.
        timer = 1;

        dx = 12;
        dz = 4;

        for (int i = 0; i < GameController.Instance.typeArmy.Count; i++)
        {
            type = GameController.Instance.typeArmy[i];
            RaycastHit hit; 
            // Casts down from 20 units above the slot, offset by (1, 0.5), to find the ground; a
            // slot whose ray misses within 30 units gets no bot.
            Vector3 pt = new Vector3(GameController.Instance.posArmy[i].x + 1, 20, GameController.Instance.posArmy[i].z + 0.5f);
            if (Physics.Raycast(pt, Vector3.down, out hit, 30))
            {
                // Spawns half a unit above the ground hit, turned 90° about Y toward the enemy
                // side.
                GameObject g = Instantiate(playerArmy[type + dinoPl], hit.point + Vector3.up / 2, Quaternion.Euler(Vector3.up * 90));
                Bot bot = g.GetComponent<Bot>();
                GameController.Instance.bots.Add(bot);
                armyPoints += bot.points;
                maxPlHP += bot.maxHp;
            }
        }

        // Caps random picks at 49 passes (iter 0 through 48), so the loop ends even when the
        // leftover points are below every price drawn.
        int maxIter = 48;


        int iter = 0;
        while(armyPoints > 0 && iter <= maxIter)
        {
            // The integer Random.Range excludes its upper bound, giving types 0 to 4.
            int ind = Random.Range(0, 5);
            iter++;
            
            // Price and HP are read from enemyArmy[ind], while the spawned prefab is enemyArmy[ind
            // + dinoEnemy].
            Bot b = enemyArmy[ind].GetComponent<Bot>();

            if (armyPoints >= b.points)
            {
                // Adds the same price the shop charges for that type; for example, a type 2 pick
                // adds 100, and a win pays out half of that.
                switch (ind)
                {
                    case 0:
                        GameController.Instance.coinsEnemy += 10;
                        break;
                    case 1:
                        GameController.Instance.coinsEnemy += 50;
                        break;
                    case 2:
                        GameController.Instance.coinsEnemy += 100;
                        break;
                    case 3:
                        GameController.Instance.coinsEnemy += 200;
                        break;
                    case 4:
                        GameController.Instance.coinsEnemy += 500;
                        break;
                }

                Vector3 pos = new Vector3(dx, 1, dz);
                GameObject g = Instantiate(enemyArmy[ind + dinoEnemy], pos, Quaternion.Euler(Vector3.up * -90));
                GameController.Instance.enemyBots.Add(g.GetComponent<Bot>());
                armyPoints -= b.points;
                maxEnHP += b.maxHp;

                // Five units fill a column: they stand at dz 4, 2.5, 1, -0.5 and -2; the next step
                // reaches -3.5, which resets dz to 4 and moves dx from 12 to 10.5.
                dz -= 1.5f;
                if (dz <= -3.5f)
                {
                    dz = 4;
                    dx -= 1.5f;
                }
            }

        }
        
        curEnemyHp = maxEnHP;
        curPlayerHp = maxPlHP;
    }

    void Update()
    {
        if (!isOff)
        {
            if (timer <= 0)
            {
                timer = 0.1f;
                fillPlayer.fillAmount = curPlayerHp / maxPlHP;
                fillEnemy.fillAmount = curEnemyHp / maxEnHP;

                // The player is checked first, so if both sides reach zero on the same tick the
                // result is a loss.
                if (curPlayerHp <= 0)
                {
                    isOff = true;
                    // Setting death on the surviving enemy bots makes their Update loop skip all
                    // movement and attacks.
                    StopUpdEnemy(); // stop bots's move
                    isDeath = true;
                    // Invoke looks the method up by its string name, so renaming Lose or Win
                    // requires changing these strings too.
                    Invoke("Lose", 2f);
                }
                else if (curEnemyHp <= 0)
                {
                    isOff = true;
                    StopUpdPlayer(); // stop bots's move
                    isDeath = true;
                    Invoke("Win", 2f);
                }
            }
            else
                timer -= Time.deltaTime;
        }

        if (!isDeath)
        {
            if (timeSound <= 0)
            {
                timeSound = Random.Range(3f, 7f);
                // The integer range gives indices 0 to 8, so clips needs at least nine entries.
                source.PlayOneShot(clips[Random.Range(0, 9)]);
            }
            else
                timeSound -= Time.deltaTime;
        }
    }

    void StopUpdPlayer()
    {
        foreach (var b in GameController.Instance.bots)
        {
            if (b != null)
                b.death = true;
        }
    }

    void StopUpdEnemy()
    {
        foreach (var b in GameController.Instance.enemyBots)
        {
            if (b != null)
                b.death = true;
        }
    }

    void Lose()
    {
        ui.Lose();
    }

    void Win()
    {
        ui.Win();
    }

    /// <summary>
    /// Clears the reward cooldown that Shop stores, so the next launch starts without a wait.
    /// </summary>
    void OnApplicationQuit()
    {
        PlayerPrefs.SetFloat("timeR", -1000);
        PlayerPrefs.Save();
    }
}
