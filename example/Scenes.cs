// Does Unity's part: builds, in code, the objects and field values of the four scenes that the scripts look up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The pressable buttons by object, each with what its click calls.</summary>
    public static readonly List<(GameObject obj, Action click)> buttons = new();

    /// <summary>
    /// Stats are indexed by type, index % 5. For example, unit7 is type 2, giving 100 points, 150
    /// max hp, 20 attack force and dist 2.
    /// </summary>
    static readonly int[] points = { 10, 50, 100, 200, 500 }, maxHp = { 30, 60, 150, 300, 800 }, attackForce = { 5, 10, 20, 35, 80 };
    static readonly float[] dist = { 1.5f, 6, 2, 2, 2.5f };

    public static void Menu()
    {
        var menu = Make("menu");
        // Inside Scenes, the names Menu, SelectTeam and Shop mean these methods, so global:: is
        // needed to reach the script types.
        menu.AddComponent<global::Menu>();
        menu.AddComponent<Advertisement>();
        var manager = menu.AddComponent<MenuManager>();
        var pulse = Button("play", null, manager.PlayGame).AddComponent<Scaling>();
        pulse.maxScale = 0.1f;
        pulse.speed = 3;
    }

    public static void SelectTeam()
    {
        var select = Make("select").AddComponent<global::SelectTeam>();
        var music = Make("music");
        music.AddComponent<AudioSource>();
        music.AddComponent<Music>();
        Button("team0", null, () => select.Select(0));
        Button("team1", null, () => select.Select(1));
        Button("play", null, select.PlayGame);
        Button("back", null, select.BackMenu);
    }

    public static void Shop()
    {
        // The camera sits 20 units above the origin, over the slot grid.
        var camera = Make("camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, 0);
        // Three z rows times four x columns give twelve slots, with x from -6 to -1.5 in steps of
        // 1.5. Each slot holds a disabled SpriteRenderer, which Program.Screen lists as an empty
        // slot.
        foreach (var z in new[] { -1.5f, 0, 1.5f })
            foreach (var x in new[] { -6, -4.5f, -3, -1.5f })
            {
                var slot = Make("slot");
                slot.tag = "Slot";
                slot.transform.position = new Vector3(x, 0, z);
                slot.AddComponent<BoxCollider>();
                Make("unit", slot.transform).AddComponent<SpriteRenderer>().enabled = false;
            }
        // All shop UI goes under this canvas, so Program.Shows hides it whenever the Canvas is
        // disabled.
        var canvas = Make("canvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        var shop = Make("shop").AddComponent<global::Shop>();
        var manager = shop.gameObject.AddComponent<MenuManager>();
        shop.cam = camera;
        shop.spritesArmy = Sprites("unit");
        shop.iconsSprite = Sprites("icon");
        shop.coinTxt = Text("coins", canvas, "");
        shop.countText = Enumerable.Range(0, 5).Select(i => Text("count" + i, canvas, "0")).ToArray();
        // Each lambda captures its own Select parameter i, so buy3 calls BuyButton(3).
        shop.btns = Enumerable.Range(0, 5).Select(i => Button("buy" + i, canvas, () => shop.BuyButton(i)).GetComponent<Image>()).ToArray();
        shop.iconsImg = Enumerable.Range(0, 5).Select(i => Make("icon" + i, canvas).AddComponent<Image>()).ToArray();
        manager.txtLoad = Text("loading", canvas, "Loading...").gameObject;
        manager.txtLoad.SetActive(false);
        // Play calls ShowText before ExitShop. It starts non-interactable, so Program.Press
        // refuses it until something sets interactable.
        shop.btnPlay = Button("play", canvas, () => { manager.ShowText(); manager.ExitShop(); }).GetComponent<Button>();
        shop.btnPlay.interactable = false;
        shop.rewBtn = Button("reward", canvas, shop.CoinReward).GetComponent<Button>();
        shop.rewSeconds = Text("rewardText", canvas, "X2");
        Button("back", canvas, manager.BackSelectTeam);
    }

    public static void Game()
    {
        var ground = Make("ground");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        // A box centred at y -0.5 and 1 unit tall puts the ground's top at y 0.
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);

        var main = Make("mainCanvas");
        var pauseCanvas = Make("pauseCanvas");
        var ui = Make("ui").AddComponent<UIController>();
        ui.mainCanvas = main.AddComponent<Canvas>();
        ui.pauseCanvas = pauseCanvas.AddComponent<Canvas>();
        // The pause canvas starts disabled and each panel starts inactive, so a panel shows only
        // once both are switched on.
        ui.pauseCanvas.enabled = false;
        ui.pause = Panel("pause", pauseCanvas.transform, "Paused");
        Button("resume", ui.pause.transform, ui.ResumeGame);
        Button("restart", ui.pause.transform, ui.RestartGame);
        // Two buttons are named menu, under pause and under lose. Program.Press takes the first
        // one that shows.
        Button("menu", ui.pause.transform, ui.MenuGo);
        ui.lose = Panel("lose", pauseCanvas.transform, "You lost");
        Button("menu", ui.lose.transform, ui.MenuGo);
        ui.win = Panel("win", pauseCanvas.transform, "You won");
        ui.coinsWin = Text("coinsWin", ui.win.transform, "");
        Button("reward", ui.win.transform, ui.RewardCoins);
        Button("next", ui.win.transform, ui.WinPlay);
        Button("pause", main.transform, ui.Pause);

        var spear = Make("spear");
        spear.SetActive(false);
        spear.AddComponent<Rigidbody>();
        spear.AddComponent<Spear>().speed = 8;

        var army = Make("army");
        army.AddComponent<AudioSource>();
        var init = army.AddComponent<ArmyInit>();
        init.clips = Enumerable.Range(0, 9).Select(i => new AudioClip("battle" + i)).ToArray();
        init.fillPlayer = Make("hpPlayer", main.transform).AddComponent<Image>();
        init.fillEnemy = Make("hpEnemy", main.transform).AddComponent<Image>();
        init.ui = ui;
        // Ten units per army cycle through the five types twice, and both armies share the one
        // spear template.
        init.playerArmy = Enumerable.Range(0, 10).Select(i => Unit(i, Team.TEAM_1, spear)).ToArray();
        init.enemyArmy = Enumerable.Range(0, 10).Select(i => Unit(i, Team.TEAM_2, spear)).ToArray();
    }

    /// <summary>A unit prefab, kept out of the running scene (inactive) until Instantiate copies it.</summary>
    static GameObject Unit(int index, Team team, GameObject spear)
    {
        int type = index % 5;
        var unit = Make("unit" + index);
        unit.SetActive(false);
        // The model is made first so that it is child 0, which Program.Screen reads for a dead
        // bot's Animator trigger. An archer's pointSpear comes after it.
        Make("model", unit.transform).AddComponent<Animator>();
        unit.AddComponent<NavMeshAgent>();
        var bot = unit.AddComponent<Bot>();
        bot.team = team;
        bot.points = points[type];
        bot.maxHp = maxHp[type];
        bot.attackForce = attackForce[type];
        bot.dist = dist[type];
        bot.isArcher = type == 1;
        if (bot.isArcher)
        {
            bot.pointSpear = Make("pointSpear", unit.transform).transform;
            // The archer's pointSpear sits 1 unit above the unit and holds a child named spear.
            // prefSpear refers to the shared inactive spear template.
            bot.pointSpear.localPosition = new Vector3(0, 1, 0);
            Make("spear", bot.pointSpear);
            bot.prefSpear = spear;
        }
        return unit;
    }

    static GameObject Make(string name, Transform parent = null)
    {
        var obj = new GameObject(name);
        // A null parent makes a root object, and a scene load destroys every root object not kept
        // by DontDestroyOnLoad.
        obj.transform.parent = parent;
        return obj;
    }

    static GameObject Button(string name, Transform parent, Action click)
    {
        var obj = Make(name, parent);
        obj.AddComponent<Button>();
        obj.AddComponent<Image>();
        buttons.Add((obj, click));
        return obj;
    }

    static Text Text(string name, Transform parent, string text)
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Panel(string name, Transform parent, string title)
    {
        // A panel is a Text holding its title, made inactive so that it shows only once something
        // activates it.
        var panel = Text(name, parent, title).gameObject;
        panel.SetActive(false);
        return panel;
    }

    static Sprite[] Sprites(string name) => Enumerable.Range(0, 10).Select(i => new Sprite(name + i)).ToArray();
}
