/*
 * Runs the battle's pause and end screens. ArmyInit calls Lose or Win, which freeze every Animator
 * and swap to the pause canvas. Lose saves current coins; Win credits coinsBuying plus half of
 * coinsEnemy and clears both. RewardCoins doubles the win amount once through a rewarded video.
 * WinPlay saves coins and returns to the Shop, whose Awake builds a fresh GameController.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public Canvas mainCanvas;
    public Canvas pauseCanvas;

    public Text coinsWin;

    public GameObject pause;
    public GameObject lose;
    public GameObject win;

    /// <summary>
    /// The amount shown on the win screen.
    /// </summary>
    int temp_coins;
    /// <summary>
    /// Blocks a second rewarded payout in this scene.
    /// </summary>
    bool isRewarded;

    public void MenuGo()
    {
        // Discards the bought army and any unsaved coins; the new GameController reloads coins
        // from PlayerPrefs.
        Destroy(GameController.Instance.gameObject);
        SceneManager.LoadScene("Shop");
    }

    public void Lose()
    {
        StopAll();

        int temp = GameController.Instance.coinsGl;
        if (temp < 50) PlayerPrefs.SetInt("coins", 50);
        // GameController.Start raises a stored value below 50 to 50 on the next load.
        PlayerPrefs.SetInt("coins", temp);

        pauseCanvas.enabled = true;
        mainCanvas.enabled = false;
        lose.SetActive(true);
    }

    void StopAll()
    {
        Animator[] anims = FindObjectsOfType<Animator>();
        foreach (var a in anims)
        {
            // Speed 0 freezes every Animator found in the scene.
            a.speed = 0;
        }
    }

    public void Pause()
    {
        pauseCanvas.enabled = true;
        mainCanvas.enabled = false;
        pause.SetActive(true);
    }

    public void Win()
    {
        StopAll();

        // add coins
        temp_coins = GameController.Instance.coinsBuying + GameController.Instance.coinsEnemy / 2;
        // For example, units placed for 60 and an enemy army worth 111 pay 60 + 55 = 115, since
        // the division is integer.
        GameController.Instance.coinsGl += temp_coins;
        UpdateCoinsTxt();

        // Both are cleared so a later win doesn't pay them again.
        GameController.Instance.coinsBuying = 0;
        GameController.Instance.coinsEnemy = 0;

        pauseCanvas.enabled = true;
        mainCanvas.enabled = false;
        win.SetActive(true);
    }

    public void ResumeGame()
    {
        pauseCanvas.enabled = false;
        mainCanvas.enabled = true;
        pause.SetActive(false);
    }

    public void RestartGame()
    {
        pauseCanvas.enabled = false;
        mainCanvas.enabled = true;
        pause.SetActive(false);
        // The enemy army is bought anew, so its price is counted afresh.
        GameController.Instance.coinsEnemy = 0;
        SceneManager.LoadScene("Game");
    }


    public void RewardCoins()
    {
        if (!isRewarded && UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            isRewarded = true;
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo");

            // Adds the win amount once more, then doubles the shown total; only the first press pays.
            GameController.Instance.coinsGl += temp_coins;
            // For example, a 115 win adds another 115 here and the text shows +$230.
            temp_coins *= 2;
            UpdateCoinsTxt();
        }
    }

    void UpdateCoinsTxt()
    {
        coinsWin.text = "+$" + temp_coins.ToString();
    }

    public void WinPlay()
    {
        // Coins are saved before GameController is destroyed; its replacement reads them back.
        PlayerPrefs.SetInt("coins", GameController.Instance.coinsGl);
        Destroy(GameController.Instance.gameObject);
        SceneManager.LoadScene("Shop");
    }
}
