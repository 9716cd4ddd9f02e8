/*
 * Drives the game end to end through the text host. Each test starts from a fresh launch with its
 * own prefs file, sends lines such as "press play" or "tap -6 0" through Program.Run, and checks
 * the returned screen text, PlayerPrefs and the live objects. The helpers chain those lines (Do,
 * ToShop), step frames until a condition holds (Until), and force a battle's outcome by killing
 * one side (Kill, Win). Engine state is static, so the tests run one at a time and each relies on
 * the constructor's launch having run first.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine is static: one test at a time, each from a fresh launch with a prefs file of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file, so each test starts with no saved coins or team; the
    /// 50 coins the tests expect come from that.
    /// </summary>
    readonly string prefs = Path.GetTempFileName();

    public GameTests()
    {
        // Set before Launch so the launch reads and writes this test's file rather than another
        // test's.
        PlayerPrefs.path = prefs;
        Program.Launch();
    }

    public void Dispose() => File.Delete(prefs);

    static GameController Controller => GameController.Instance;

    /// <summary>
    /// Aggregate ignores its running value, so only the screen printed after the last line is
    /// returned; with no lines the result is "".
    /// </summary>
    static string Do(params string[] lines) => lines.Aggregate("", (_, line) => Program.Run(line));

    /// <summary>
    /// Goes from the menu through team select to the shop, leaving the player in the shop with the
    /// chosen team's units.
    /// </summary>
    static string ToShop(string team = "team0") => Do("press play", "press " + team, "press play");

    /// <summary>
    /// Counts only living units, so a unit at hp 0 that is still in the scene is left out.
    /// </summary>
    static Bot[] Units(Team team) => Object.FindObjectsOfType<Bot>().Where(b => b.team == team && b.hp > 0).ToArray();

    /// <summary>Runs frames until the value shows up, at most 30 s of game time.</summary>
    static T Until<T>(Func<T> value) where T : class
    {
        // The value is checked before each step, so one that is already present returns without
        // stepping; a null result means keep waiting.
        for (int i = 0; i < 1500; i++, Engine.Step())
            if (value() is { } v)
                return v;
        throw new TimeoutException();
    }

    /// <summary>Kills a side's units through Bot.TakeDamage, lowering its hp total as a hit does.</summary>
    static void Kill(Team team)
    {
        // Units copies the list to an array first, so units dying inside the loop don't change
        // what is iterated.
        foreach (var b in Units(team))
        {
            // b.hp is read here, before TakeDamage changes it, so the side's total drops by the
            // unit's full remaining hp.
            if (team == Team.TEAM_2)
                ArmyInit.Instance.curEnemyHp -= b.hp;
            else
                ArmyInit.Instance.curPlayerHp -= b.hp;
            b.TakeDamage(b.hp);
        }
    }

    /// <summary>Places a unit 0 on slot (-6, 0), wins the battle and returns the payout.</summary>
    static int Win()
    {
        ToShop();
        Do("press buy0", "tap -6 0", "press play");
        // Read before the kill; integer division halves the enemy price, so unit 0 at 10 against
        // an enemy army worth 11 gives 10 + 5 = 15.
        int payout = Controller.coinsBuying + Controller.coinsEnemy / 2;
        Kill(Team.TEAM_2);
        // The result must not show within the first second after the last enemy dies, but must
        // show by the second.
        Assert.DoesNotContain("You won", Do("wait 1"));
        Assert.Contains("coinsWin: +$" + payout, Do("wait 1"));
        // 50 starting coins less 10 for unit 0 leaves 40 before the payout.
        Assert.Equal(40 + payout, Controller.coinsGl);
        return payout;
    }

    [Fact]
    public void Menu_OpensTeamSelect_StopsMusicAndClearsTeam()
    {
        // Choosing a team stores its index at once, before the shop opens.
        Assert.Contains("== SelectTeam ==", Do("press play", "press team1"));
        Assert.Equal(1, PlayerPrefs.GetInt("id_team"));
        Assert.Contains("== Menu ==", Do("press back"));
        Assert.True(Music.Instance == null);
        Assert.Equal(0, PlayerPrefs.GetInt("id_team"));
    }

    [Fact]
    public void TeamSelect_Team1_UsesUnits5To9_MusicPlaysOn()
    {
        // Team 1 shifts every icon and unit by five: slot 0 shows unit 5 and slot 4 shows unit 9.
        var shop = ToShop("team1");
        Assert.Contains("icon0: icon5", shop);
        Assert.Contains("icon4: icon9", shop);
        Assert.Contains("music on", shop);
        Assert.Contains("-6,0=unit5", Do("press buy0", "tap -6 0"));
        Do("press play");
        Assert.All(Object.FindObjectsOfType<Bot>(), b => Assert.True(int.Parse(b.gameObject.name[4..]) >= 5));
    }

    [Fact]
    public void Shop_BuyPaysPriceAndTurnsGreen_SamePressRefunds_TooFewCoinsBuysNothing()
    {
        // Unit 2 costs 100, more than the 50 a fresh save holds, so the press neither highlights
        // the button nor charges.
        Assert.DoesNotContain("green", ToShop() + Do("press buy2"));
        Assert.Equal(50, Controller.coinsGl);

        // Relaunching after writing the prefs file gives enough coins to buy every unit in turn.
        File.WriteAllText(prefs, "coins=1000");
        Program.Launch();
        ToShop();
        int[] prices = { 10, 50, 100, 200, 500 };
        for (int i = 0; i < 5; i++)
        {
            Assert.Contains($"buy{i}(green)", Do($"press buy{i}"));
            Assert.Equal(1000 - prices[i], Controller.coinsGl);
            // A second press on the same button refunds the price and clears the highlight.
            Assert.DoesNotContain("green", Do($"press buy{i}"));
            Assert.Equal(1000, Controller.coinsGl);
        }
    }

    [Fact]
    public void Shop_TapOnFreeSlotPlacesUnit_FilledSlotOrBesideDoesNothing()
    {
        ToShop();
        var screen = Do("press buy0", "tap -6 0");
        Assert.Contains("-6,0=unit0", screen);
        Assert.Contains("count0: 1", screen);
        Assert.Contains(" play", screen);
        Assert.Equal(new[] { 0 }, Controller.typeArmy);
        // Only x and z are compared; the stored height is not checked here.
        Assert.Equal((-6f, 0f), (Controller.posArmy[0].x, Controller.posArmy[0].z));

        // A second buy0 is followed by taps on the filled slot and on a point that is no slot;
        // neither places a unit, and the pending purchase stays highlighted.
        screen = Do("press buy0", "tap -6 0", "tap 5 5");
        Assert.Contains("count0: 1", screen);
        Assert.Contains("buy0(green)", screen);
        Assert.Single(Controller.typeArmy);
    }

    [Fact]
    public void Shop_RewardPays50_ThenWaits60s_KeptAcrossScenes_ClearedAtQuit()
    {
        ToShop();
        // 50 starting coins plus the 50 reward gives 100.
        var screen = Do("press reward");
        Assert.Equal(100, Controller.coinsGl);
        Assert.Equal("rewardedVideo", UnityEngine.Advertisements.Advertisement.shown.Single());
        Assert.Contains("rewardText: wait 59s", screen);
        Assert.DoesNotContain("reward ", screen);
        // The countdown keeps running across scene changes rather than restarting.
        Assert.Contains("rewardText: wait 58s", Do("press back", "press play"));
        Assert.Contains("rewardText: X2", Do("wait 59"));

        // Quitting while the countdown runs clears it, so the next launch offers the reward again;
        // the second quit checks the same from battle.
        Do("press reward", "quit");
        Program.Launch();
        Assert.Contains("rewardText: X2", ToShop());
        Do("press reward", "press buy0", "tap -6 0", "press play", "quit");
        Program.Launch();
        Assert.Contains("rewardText: X2", ToShop());
    }

    [Fact]
    public void ShopToBattle_ShowsLoading_MutesMusicUntilShop()
    {
        ToShop();
        Do("press buy0", "tap -6 0");
        // Press and Wait are used instead of Do so the loading text can be checked before the
        // scene switches.
        Program.Press("play");
        Assert.True(Object.FindObjectsOfType<MenuManager>().Single().txtLoad.activeSelf);
        Program.Wait(0.5f);
        Assert.Equal("Game", SceneManager.current);
        // Music stays muted during battle; going back to the shop through pause and menu turns it
        // on again.
        Assert.True(Music.Instance.source.mute);
        Assert.Contains("music on", Do("press pause", "press menu"));
    }

    [Fact]
    public void BattleStart_UnitsOnGround_EnemyArmyAtMostSamePoints_FullBars_Sounds()
    {
        File.WriteAllText(prefs, "coins=1000");
        Program.Launch();
        ToShop();
        // Units 4 and 3 cost 500 and 200, so the enemy may spend between the cheapest unit's 10
        // and 700.
        Do("press buy4", "tap -6 0", "press buy3", "tap -3 1.5");
        Program.Press("play");
        Program.Wait(0.06f);
        // Each unit stands 1 further in x and 0.5 further in z than its tapped slot, at height
        // 0.5: (-6, 0) becomes (-5.0, 0.5, 0.5).
        Assert.Equal("(-5.0, 0.5, 0.5) (-2.0, 0.5, 2.0)", string.Join(" ", Units(Team.TEAM_1).Select(b => b.transform.position)));
        int enemyPoints = Units(Team.TEAM_2).Sum(b => b.points);
        Assert.InRange(enemyPoints, 10, 700);
        Assert.Equal(enemyPoints, Controller.coinsEnemy);
        var screen = Do("wait 0.6");
        Assert.Contains("hpPlayer: 1.00", screen);
        Assert.Contains("hpEnemy: 1.00", screen);
        Assert.Contains("sound: battle", screen);
    }

    [Fact]
    public void Battle_UnitsCloseInTurnAndHitOncePerSecond_DieAndGo_SpearsFly()
    {
        ToShop();
        Do("press buy1", "tap -6 0", "press play");
        var archer = Units(Team.TEAM_1).Single();
        var starts = Units(Team.TEAM_2).Select(e => e.transform.position.x).ToArray();

        // Waits for the first hit on an enemy; by then both sides must have moved toward each
        // other.
        Until(() => Units(Team.TEAM_2).FirstOrDefault(e => e.hp < e.maxHp));
        Assert.True(archer.transform.position.x > -5 && Units(Team.TEAM_2).Select(e => e.transform.position.x).Min() < starts.Min());
        // Units spawn facing +x (player) and -x (enemy), then turn to their foes.
        Assert.All(Object.FindObjectsOfType<Bot>(), u => Assert.True(Vector3.Distance(u.transform.rotation * Vector3.forward, new Vector3(u.team == Team.TEAM_1 ? 1 : -1, 0, 0)) > 0.001f));
        float enemyHp = ArmyInit.Instance.curEnemyHp;
        // With a single archer, no further damage may land in the next 0.9 s, which limits attacks
        // to one a second.
        Program.Wait(0.9f);
        Assert.Equal(enemyHp, ArmyInit.Instance.curEnemyHp);
        Assert.True(ArmyInit.Instance.fillEnemy.fillAmount < 1);
        Until(() => ArmyInit.Instance.curEnemyHp < enemyHp ? archer : null);

        // The spear in the hand hides while a thrown one is released and must show again 0.5 s
        // later.
        var held = archer.pointSpear.GetChild(0).gameObject;
        Until(() => held.activeSelf ? null : held);
        // Takes the newest Spear as the last one found; it must move more than 1 in +x within 0.5
        // s and be gone 1.1 s after the throw.
        var spear = Object.FindObjectsOfType<Spear>().Last().transform;
        float x = spear.position.x;
        Program.Wait(0.5f);
        Assert.True(held.activeSelf && spear.position.x > x + 1);
        Program.Wait(0.6f);
        Assert.True(spear == null);
        // The enemies must also land a hit on the player's side.
        Until(() => Object.FindObjectsOfType<Bot>().FirstOrDefault(b => b.team == Team.TEAM_1 && b.hp < b.maxHp));

        var living = Object.FindObjectsOfType<Bot>().Where(b => b.hp > 0).ToArray();
        // living is captured beforehand, so a unit that dies is still in the array and can be
        // found.
        var dead = Until(() => living.FirstOrDefault(b => b.hp <= 0));
        Assert.Contains($"{dead.team} {dead.gameObject.name} Die at", Program.Screen());
        Assert.False(dead.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        // A dead unit stays in the scene for about 3 s and is then destroyed, after which it
        // compares equal to null.
        Program.Wait(2.9f);
        Assert.False(dead == null);
        Program.Wait(0.2f);
        Assert.True(dead == null);
    }

    [Fact]
    public void BattleEnd_Win_PaysPlacedCostAndHalfEnemyPrice_FreezesAnimations()
    {
        int payout = Win();
        // Unit 0's 10 coins plus half of the enemy's price, 5.
        Assert.Equal(10 + 5, payout);
        Assert.All(Object.FindObjectsOfType<Animator>(), a => Assert.Equal(0, a.speed));
        Assert.All(Object.FindObjectsOfType<Bot>(), b => Assert.True(b.death));
    }

    [Fact]
    public void BattleEnd_Lose_SavesCoins_NextShopStartsWithAtLeast50()
    {
        ToShop();
        Do("press buy0", "tap -6 0", "press play");
        Kill(Team.TEAM_1);
        // Losing saves the remaining 40 coins (50 minus unit 0's 10) right away.
        Assert.Contains("lose: You lost", Do("wait 2.5"));
        Assert.Equal(40, PlayerPrefs.GetInt("coins"));
        Do("press menu");
        // Back in the shop the balance is raised to 50, the least a new shop starts with.
        Assert.Equal(50, Controller.coinsGl);
    }

    [Fact]
    public void WinPanel_RewardAddsPayoutAgain_NextSavesCoinsAndOpensFreshShop()
    {
        int payout = Win();
        int coins = Controller.coinsGl;
        // Pressing reward doubles the shown payout, and the second press must not pay again.
        Assert.Contains($"coinsWin: +${2 * payout}", Do("press reward"));
        Assert.Contains($"coinsWin: +${2 * payout}", Do("press reward"));
        Assert.Equal(coins + payout, Controller.coinsGl);
        var shop = Do("press next");
        Assert.Equal(coins + payout, PlayerPrefs.GetInt("coins"));
        Assert.Contains($"coins: {coins + payout}", shop);
        Assert.Empty(Controller.typeArmy);
    }

    [Fact]
    public void Pause_ShowsPanel_ResumeHides_RestartReplaysSameArmy_MenuOpensFreshShop()
    {
        ToShop();
        Do("press buy0", "tap -6 0", "press play");
        var first = Units(Team.TEAM_1).Single();
        Assert.Contains("buttons: resume restart menu\n", Do("press pause"));
        Assert.Contains("buttons: pause\n", Do("press resume"));
        Assert.False(Object.FindObjectsOfType<UIController>().Single().pause.activeSelf);
        // Restart rebuilds the battle from the same army: the old unit is destroyed, a new unit0
        // is spawned, and a fresh enemy army's points again match coinsEnemy.
        Do("press pause", "press restart");
        Assert.True(first == null);
        Assert.Equal("unit0", Units(Team.TEAM_1).Single().gameObject.name);
        Assert.Equal(Units(Team.TEAM_2).Sum(b => b.points), Controller.coinsEnemy);
        Assert.Contains("== Shop ==", Do("press pause", "press menu"));
        Assert.Empty(Controller.typeArmy);
        Assert.Equal(50, Controller.coinsGl);
    }

    [Fact]
    public void Coins_KeptAcrossLaunches()
    {
        Win();
        Do("press next", "quit");
        int coins = Controller.coinsGl;
        Program.Launch();
        Assert.Contains($"coins: {coins}", ToShop());
    }

    [Fact]
    public void Scaling_SwingsBetween1MinusAnd1PlusMaxScale()
    {
        var play = Object.FindObjectsOfType<Scaling>().Single().transform;
        float low = 2, high = 0;
        // Relies on 150 frames covering a full swing of the play button's scale.
        for (int i = 0; i < 150; i++, Engine.Step())
            (low, high) = (Math.Min(low, play.localScale.x), Math.Max(high, play.localScale.x));
        Assert.Equal(0.9, low, 0.01);
        Assert.Equal(1.1, high, 0.01);
    }

    [Fact]
    public void Press_OfButtonNotInteractableOrNotShowing_DoesNothing()
    {
        ToShop();
        // The play button can't be pressed until a unit is placed.
        Assert.Equal("play can't be pressed\n", Program.Press("play"));
        Assert.Equal("Shop", SceneManager.current);
        Do("press buy0", "tap -6 0", "press play");
        // next belongs to the win panel, which is not showing mid-battle.
        Assert.Equal("next can't be pressed\n", Program.Press("next"));
        Do("press pause");
        // The pause button is hidden while the pause panel is open.
        Assert.Equal("pause can't be pressed\n", Program.Press("pause"));
    }
}
