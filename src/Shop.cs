/*
 * Lets the player spend coins on units and place them on slots before a battle. Pressing a unit
 * button charges its price at once and arms placement. The next click on a collider tagged Slot
 * records the unit type and slot position in GameController and disables that slot. Pressing any
 * unit button while a unit is armed cancels the purchase and refunds it. Placed prices add up in
 * coinsBuying, which UIController pays back on a win. A rewarded video grants 50 coins, with a
 * 60-second cooldown whose start is kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Shop : MonoBehaviour
{
    public Camera cam;
    int coins;
    /// <summary>
    /// Price of the pending unit; it is used for the refund on cancel and added to coinsBuying on
    /// placement.
    /// </summary>
    int cost;

    public Sprite[] spritesArmy;

    /// <summary>
    /// True from a successful Buy until the unit is placed or cancelled.
    /// </summary>
    bool isReady;
    public Text coinTxt;
    /// <summary>
    /// Type 0 to 4 of the pending unit, indexing btns, count and countText.
    /// </summary>
    int idSprite;

    public Text[] countText;
    int[] count;
    public Image[] btns;

    public Button btnPlay;
    public Button rewBtn;
    public Text rewSeconds;

    public Image[] iconsImg;
    public Sprite[] iconsSprite;
    /// <summary>
    /// 5 for team 1, selecting the second half of the sprite arrays.
    /// </summary>
    int idImg;

    float timeRewClicked;
    /// <summary>
    /// True when no purchase is pending; false between Buy and placement, so the next button press
    /// cancels.
    /// </summary>
    bool isSet = true;

    float timeRewDelay = 60;

    void Awake()
    {
        if (GameController.Instance == null)
        {
            // AddComponent runs GameController's Awake at once, so Instance is set before Start
            // needs it.
            GameObject gc = new GameObject("GameController");
            GameController.Instance = gc.AddComponent<GameController>();
        }
    }

    void Start()
    {
        idImg = 0;

        if (PlayerPrefs.GetInt("id_team") == 1)
            idImg = 5;

        // iconsSprite needs at least iconsImg.Length + idImg entries.
        for(int i = 0; i < iconsImg.Length; i++)
        {
            iconsImg[i].sprite = iconsSprite[i + idImg];
        }

        Music.Instance.source.mute = false;

        // Keeps the cooldown start across scene loads; -1000 means no recent video. A time ahead of
        // the clock is left from a launch that ended without OnApplicationQuit.
        timeRewClicked = PlayerPrefs.GetFloat("timeR", -1000);
        if (timeRewClicked > Time.time) timeRewClicked = -1000;

        count = new int[5];
        // Delayed so the text shows coinsGl after GameController.Start has loaded it from
        // PlayerPrefs.
        Invoke("UpdateUI", 0.15f);
    }

    public void BuyButton(int id)
    {
        if (isSet)
        {
            idSprite = id;
            // An id outside 0 to 4 keeps the previous cost.
            switch (id)
            {
                case 0:
                    cost = 10;
                    break;
                case 1:
                    cost = 50;
                    break;
                case 2:
                    cost = 100;
                    break;
                case 3:
                    cost = 200;
                    break;
                case 4:
                    cost = 500;
                    break;
            }

            Buy();
        }
        else // break
        {
            // The id pressed is ignored here; the pending unit's button is reset and its price
            // refunded.
            btns[idSprite].color = Color.white;
            GameController.Instance.coinsGl += cost;
            UpdateUI();
            isReady = false;
            isSet = true;
        }
    }

    void Update()
    {
        // GetMouseButton stays true while the button is held; isReady is cleared on the first hit,
        // so one purchase places one unit.
        if(Input.GetMouseButton(0))
        {
            if(isReady)
            {
                RaycastHit hit;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, 100f))
                {
                    if(hit.collider.tag == "Slot")
                    {
                        isReady = false;

                        SpriteRenderer renderer = hit.collider.GetComponentInChildren<SpriteRenderer>();
                        renderer.enabled = true;
                        renderer.sprite = spritesArmy[idSprite + idImg];
                        GameController.Instance.typeArmy.Add(idSprite);
                        GameController.Instance.posArmy.Add(hit.collider.transform.position);
                        isSet = true;
                        btns[idSprite].color = Color.white;
                        // A disabled collider no longer takes raycasts, so the same slot can't be
                        // filled twice.
                        hit.collider.enabled = false;

                        count[idSprite]++;
                        countText[idSprite].text = count[idSprite].ToString();

                        btnPlay.interactable = true;

                        GameController.Instance.coinsBuying += cost;
                    }
                }
            }
        }
        // The cooldown display updates on every tenth frame.
        if(Time.frameCount % 10 == 0)
        {
            // For example, a video shown at 100 s reads "wait 30s" at 130 s, and the button
            // re-enables after 160 s.
            if (Time.time - timeRewClicked > timeRewDelay)
            {
                if (!rewBtn.interactable)
                {
                    rewBtn.interactable = true;
                    rewSeconds.text = "X2";
                }
            }
            else
            {
                if (rewBtn.interactable)
                    rewBtn.interactable = false;
                // The cast truncates, so 29.8 s left shows as 29.
                rewSeconds.text = "wait " + ((int)((timeRewClicked + timeRewDelay) - Time.time)).ToString() + "s";
            }
        }
    }

    void Buy()
    {
        // With too few coins nothing changes and isSet stays true.
        if(GameController.Instance.coinsGl >= cost)
        {
            GameController.Instance.coinsGl -= cost;
            UpdateUI();
            isReady = true;
            isSet = false;
            btns[idSprite].color = Color.green;
        }
    }

    void UpdateUI()
    {

        coinTxt.text = GameController.Instance.coinsGl.ToString();
    }

    public void CoinReward()
    {
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo");

            // Coins are granted when Show is called, and the cooldown starts at the same moment.
            timeRewClicked = Time.time;

            PlayerPrefs.SetFloat("timeR", timeRewClicked);
            PlayerPrefs.Save();

            GameController.Instance.coinsGl += 50;
            UpdateUI();
        }
    }
    /// <summary>
    /// Clears the stored cooldown on quit; Start discards values ahead of the clock for launches
    /// that skipped this.
    /// </summary>
    void OnApplicationQuit()
    {
        PlayerPrefs.SetFloat("timeR", -1000);
        PlayerPrefs.Save();
    }
}
