// Does Unity's part: starts the game, feeds typed taps and presses, runs the frames and shows the screen as text.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Shown once at launch, and returned for any line that matches no command, including an empty
    /// line or one whose numbers fail to parse.
    /// </summary>
    const string Commands = "commands: press NAME, tap X Y, wait SECONDS, quit";

    public static void Main()
    {
        Launch();
        Console.WriteLine(Commands + "\n" + Screen());
        string line;
        // The loop ends at end of input or on a line that trims to quit; Application.Quit then
        // calls OnApplicationQuit on the scripts and saves the prefs.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine(Run(line));
        Application.Quit();
    }

    /// <summary>Starts afresh, as a new launch, and loads the menu.</summary>
    public static void Launch()
    {
        Engine.Reset();
        // Engine.Reset destroys every object, so the button list is emptied too; otherwise it
        // would keep entries for objects from the previous launch.
        Scenes.buttons.Clear();
        SceneManager.Register("Menu", Scenes.Menu);
        SceneManager.Register("SelectTeam", Scenes.SelectTeam);
        SceneManager.Register("Shop", Scenes.Shop);
        SceneManager.Register("Game", Scenes.Game);
        // LoadScene only marks the scene as pending. The first of the 25 frames in Wait builds it,
        // and the frames after that let Awake and Start run before the first screen.
        SceneManager.LoadScene("Menu");
        Wait(0.5f);
    }

    /// <summary>Handles one typed line, runs half a second and returns the screen.</summary>
    public static string Run(string line)
    {
        // Repeated spaces give no empty words. An empty line gives no words at all, so
        // FirstOrDefault returns null and the default case answers.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string said = "";
        switch (words.FirstOrDefault())
        {
            case "press" when words.Length == 2:
                said = Press(words[1]);
                break;
            // The invariant culture reads 1.5 the same on any locale. The tap is set for exactly
            // one frame and cleared before the half-second wait.
            case "tap" when words.Length == 3 && float.TryParse(words[1], CultureInfo.InvariantCulture, out var x) && float.TryParse(words[2], CultureInfo.InvariantCulture, out var y):
                Input.tap = new Vector3(x, y, 0);
                Engine.Step();
                Input.tap = null;
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], CultureInfo.InvariantCulture, out var seconds):
                Wait(seconds);
                break;
            case "quit":
                Application.Quit();
                return "bye";
            default:
                return Commands;
        }
        // Each accepted command is followed by 25 frames, so its effects show on the screen,
        // including a scene load that was pending at the end of a frame.
        Wait(0.5f);
        return said + Screen();
    }

    /// <summary>Clicks the button NAME if it shows and is interactable.</summary>
    public static string Press(string name)
    {
        // Buttons from destroyed scenes compare equal to null through Object's operator, so they
        // are dropped before the search.
        Scenes.buttons.RemoveAll(b => b.obj == null);
        // Names repeat (menu is under both pause and lose), so the first entry that shows and is
        // interactable wins. If there is none, the default tuple has a null click.
        var (_, click) = Scenes.buttons.FirstOrDefault(b => b.obj.name == name && Shows(b.obj) && b.obj.GetComponent<Button>().interactable);
        if (click == null)
            return name + " can't be pressed\n";
        click();
        return "";
    }

    public static void Wait(float seconds)
    {
        // Frames of 0.02 s each: 0.5 s gives 25 steps. 0.01 s gives exactly 0.5, which rounds to
        // even, 0, so no frame runs. Negative seconds run none.
        for (int i = 0; i < MathF.Round(seconds / Time.deltaTime); i++)
            Engine.Step();
    }

    /// <summary>An object shows when it and its parents are active and no canvas above it is off.</summary>
    static bool Shows(Component c)
    {
        // Walks from the component up to the root. A disabled Canvas anywhere on the way hides
        // everything below it, such as the pause panels.
        for (var t = c.transform; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() is { enabled: false })
                return false;
        return c.gameObject.activeInHierarchy;
    }

    static bool Shows(GameObject obj) => Shows(obj.transform);

    public static string Screen()
    {
        var screen = new StringBuilder($"== {SceneManager.current} ==\n");
        // A null text appends nothing, which lets a case be skipped from inside an expression, as
        // for audio sources that have played nothing.
        void Show(string text) => screen.Append(text == null ? "" : text + "\n");
        foreach (var t in Object.FindObjectsOfType<Text>().Where(t => Shows(t) && t.text != ""))
            Show($"{t.gameObject.name}: {t.text}");
        Show("buttons:" + string.Concat(Object.FindObjectsOfType<Button>().Where(b => Shows(b) && b.interactable)
            .Select(b => " " + b.gameObject.name + (b.GetComponent<Image>().color == Color.green ? "(green)" : ""))));
        // Images that are not buttons show their sprite's name or, with no sprite, fillAmount to
        // two decimals, as for the hpPlayer and hpEnemy bars.
        foreach (var i in Object.FindObjectsOfType<Image>().Where(i => Shows(i) && i.GetComponent<Button>() == null))
            Show($"{i.gameObject.name}: " + (i.sprite != null ? i.sprite.name : $"{i.fillAmount:0.00}"));
        // Slots are found by tag. Each is paired with the first SpriteRenderer on it or below it
        // and listed as x,z, plus =sprite when that renderer is enabled.
        var slots = Object.FindObjectsOfType<BoxCollider>().Where(c => c.tag == "Slot").Select(c => (c.transform.position, c.GetComponentInChildren<SpriteRenderer>()));
        if (slots.Any())
            Show("slots:" + string.Concat(slots.Select(s => $" {s.position.x},{s.position.z}" + (s.Item2.enabled ? "=" + s.Item2.sprite.name : ""))));
        // A bot with hp above zero shows its hp. Otherwise it shows the last trigger of the
        // Animator on child 0, which Unit makes the model.
        foreach (var b in Object.FindObjectsOfType<Bot>())
            Show($"{b.team} {b.gameObject.name} " + (b.hp > 0 ? $"hp {b.hp}/{b.maxHp}" : b.transform.GetChild(0).GetComponent<Animator>().trigger) + $" at {b.transform.position}");
        foreach (var s in Object.FindObjectsOfType<Spear>())
            Show($"spear at {s.transform.position}");
        foreach (var a in Object.FindObjectsOfType<AudioSource>())
            Show(a.GetComponent<Music>() != null ? "music " + (a.mute ? "muted" : "on") : a.played != null ? "sound: " + a.played.name : null);
        foreach (var s in Object.FindObjectsOfType<Scaling>())
            Show($"{s.gameObject.name} scale {s.transform.localScale.x:0.00}");
        return screen.ToString();
    }
}
