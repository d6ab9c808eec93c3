/*
 * Runs the game from the console. Main starts a fresh run in the start menu through Start, then
 * reads standard input a line at a time. It hands each line to Command and prints Status after it,
 * unless the game has quit. Command turns the words into input actions, stick movement, an escape
 * press or messages sent straight to menu objects, and then advances the game by fixed frames
 * through Run. Status searches the scene's objects for the duck, the carried item, the dialogue
 * text and the ending.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// The console host, doing the engine's part: it starts in the start menu, plays one command a line
/// from standard input and writes a status line after each, until the game quits or the input ends.
/// </summary>
public static class Program
{
    private const string Help = "Commands: move X Y SECONDS, wait SECONDS, take, eat, dive, quack, any, esc, hover Play|Quit, click Play|Quit, look";

    public static void Main()
    {
        Start();
        Console.WriteLine(Help);
        Console.WriteLine(Status());
        string line;
        // The loop stops once Engine.Quit is set or ReadLine gives null at the end of input.
        while (!Engine.Quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
            if (!Engine.Quit) Console.WriteLine(Status());
        }
    }

    /// <summary>
    /// A new run with its shared assets, in the start menu.
    /// </summary>
    public static void Start()
    {
        Scenes.NewRun();
        Engine.Quit = false;
        SceneManager.LoadScene("StartMenu");
        Engine.Frame();
    }

    public static void Command(string line)
    {
        // RemoveEmptyEntries drops doubled spaces. An empty line gives no words, so the switch
        // sees null and words[0] throws IndexOutOfRangeException, which prints Help.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes "1.5" parse the same on any locale. Bad text throws
        // FormatException and a missing word throws IndexOutOfRangeException, and both are caught
        // below.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        InputAction action = words.FirstOrDefault() switch
        {
            "take" => Scenes.Actions.P_Take.action,
            "eat" => Scenes.Actions.P_Eat.action,
            "dive" => Scenes.Actions.P_Dive.action,
            "quack" => Scenes.Actions.P_Quack.action,
            "any" => Scenes.Actions.Any.action,
            _ => null
        };
        try
        {
            if (action != null)
            {
                Engine.Perform(action);
                // Half a second is 25 frames at the fixed 0.02 frame time.
                Run(0.5f);
            }
            else if (words[0] == "move")
            {
                // For example, "move 0 1 2" holds the stick north for 100 frames and then releases
                // it to zero, so the movement lasts only for the given time.
                Engine.Stick(Scenes.Actions.P_Movement.action, new Vector2(Number(1), Number(2)));
                Run(Number(3));
                Engine.Stick(Scenes.Actions.P_Movement.action, Vector2.zero);
            }
            else if (words[0] == "wait") Run(Number(1));
            else if (words[0] == "esc")
            {
                Engine.PressEscape();
                Run(0.5f);
            }
            // The mouse moving onto a button, and what the button's click calls.
            else if (words[0] == "hover") Find(words[1]).SendMessage("OnMouseEnter");
            else if (words[0] == "click")
            {
                // "click Play" sends PlayGame to the behaviours on the Menu object.
                Find("Menu").SendMessage(words[1] + "Game");
                Run(0.5f);
            }
            else if (words[0] == "look")
            {
                // Lists active root objects and active objects that have a collider, such as items
                // parented to the duck.
                foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy && (o.transform.parent == null || o.GetComponent<Collider>() != null)))
                    Console.WriteLine($"  {o.name} {o.transform.position}");
            }
            else Console.WriteLine(Help);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
        {
            Console.WriteLine(Help);
        }
    }

    public static void Run(float seconds)
    {
        // Rounds seconds to whole frames, with at least one. "wait 1" runs 50 frames, while "wait
        // 0.01" rounds to 0 and still runs 1. The loop also stops early on quit.
        for (int i = 0; i < Math.Max(1, (int)MathF.Round(seconds / Time.deltaTime)) && !Engine.Quit; i++) Engine.Frame();
    }

    public static string Status()
    {
        var player = Find<PlayerController>();
        // No PlayerController means the start menu, so only the scene name is shown.
        if (player == null) return Engine.Scene;
        // The carried item is whatever object is parented to the duck's "Take point".
        GameObject carried = Engine.objects.FirstOrDefault(o => o.transform.parent?.name == "Take point");
        TextMeshProUGUI text = Find<TextMeshProUGUI>();
        return $"{Engine.Scene} | duck {player.transform.position} | carrying {carried?.name ?? "nothing"} | ducklings {player.Ducklings.Count}"
            + $" | progress {Scenes.Progress.ProgressCount} | achievements {Scenes.Progress.AchievementsCollected}"
            + (text.gameObject.activeInHierarchy ? $" | says \"{text.text}\"" : "") + (Find("Ending").activeSelf ? " | THE END" : "");
    }

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
    /// <summary>
    /// Returns the first component of type T in Engine.objects order, or null when none exists.
    /// </summary>
    public static T Find<T>() => Engine.objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
}
