/*
 * Builds the run's shared assets and the contents of both scenes in code. NewRun makes a fresh
 * input asset and Progress asset and registers the two scene builders with Engine under the names
 * that LoadScene uses. The builders create objects through Obj and Item and attach components
 * through Add, which fills serialized fields by reflection. Environment lays out the tutorial lane
 * along x = 0, the trash pond to the north-west and three machines to the east. It then wires the
 * managers, the duck, the mama ducks and the tutorial to one another. All positions are world X/Z
 * coordinates with y = 0.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The game's two scenes and its shared assets, built in code as the scene and asset files would
/// hold them. X is east and Z north; the duck starts at the origin facing north.
/// </summary>
public static class Scenes
{
    public static Progress Progress;
    public static InputActionsSO Actions;

    /// <summary>
    /// Makes the run's shared assets, as the engine loads them once, and registers the scenes.
    /// </summary>
    public static void NewRun()
    {
        // The five P_ actions share one map, so InputActionManager can switch them all through
        // P_Movement's map. Any sits in a map of its own and is left alone.
        var game = new InputActionMap();
        Actions = ScriptableObject.CreateInstance<InputActionsSO>();
        Actions.P_Movement = Reference(game.AddAction("Movement"));
        Actions.P_Quack = Reference(game.AddAction("Quack"));
        Actions.P_Eat = Reference(game.AddAction("Eat"));
        Actions.P_Take = Reference(game.AddAction("Take"));
        Actions.P_Dive = Reference(game.AddAction("Dive"));
        Actions.Any = Reference(new InputActionMap().AddAction("Any"));

        // CreateInstance fills Progress's serializable class fields, such as its Achievement
        // entries, before OnEnable is sent.
        Progress = ScriptableObject.CreateInstance<Progress>();
        // Ten duckling assets. Index i is shared by tutorial duckling i and pond duckling i, so
        // finding one marks both as found.
        Progress.AllDucklings = Enumerable.Range(0, 10).Select(_ => ScriptableObject.CreateInstance<DucklingSO>()).ToArray();
        // Five matches the five trash items placed below. AchievementManager unlocks the
        // eat-all-trash achievement once EatenTrash reaches this value.
        Progress.MaximumTrashInPond = 5;

        Engine.Register("StartMenu", StartMenu);
        Engine.Register("Environment", Environment);
    }

    private static void StartMenu()
    {
        // The Menu object's StartMenu is what "click Play" and "click Quit" send PlayGame and
        // QuitGame to.
        Obj("Menu").AddComponent<StartMenu>();
        foreach (string button in new[] { "Play", "Quit" })
        {
            // The button names must match the words the "hover" command looks up.
            GameObject go = Obj(button, size: 1);
            Add<StartMenuButton>(go, "_hoverAudio", Sound(button + " hover", go));
        }
    }

    private static void Environment()
    {
        // Both managers are built first so later components can be given references to them.
        var inputActionManager = Add<InputActionManager>(Obj("Input"), "_inputActions", Actions);
        var achievementManager = Add<AchievementManager>(Obj("Achievements"), "_progress", Progress);

        // The Player tag is what Duckling's trigger checks for.
        GameObject duck = Obj("Duck", tag: "Player", size: 1);
        // The Take point starts 0.8 north of the duck and is then raised 0.5. Status finds the
        // carried item by this exact name.
        Transform takePoint = Obj("Take point", 0, 0.8f, parent: duck.transform).transform;
        takePoint.position += new Vector3(0, 0.5f, 0);
        duck.AddComponent<PlayerTriggerListener>();
        // Each name must match a field declared on PlayerController; otherwise GetField returns
        // null and SetValue throws.
        var player = Add<PlayerController>(duck, "_progress", Progress, "_achievementManager", achievementManager,
            "_inputActionManager", inputActionManager, "_inputActions", Actions, "_ducklingOffset", 1f,
            "_rb", duck.AddComponent<Rigidbody>(), "_takePoint", takePoint, "animator", duck.AddComponent<Animator>(),
            "_eatAudio", Sound("Eat", duck), "_diveAudio", Sound("Dive", duck), "_plopAudio", Sound("Plop", duck),
            "_denyAudio", Sound("Deny", duck), "_quackAudio", Sound("Quack", duck));

        // The camera sits at (0, 10, -10) with the MainCamera tag, which Camera.main searches for.
        GameObject camera = Obj("Main Camera", 0, -10, "MainCamera");
        camera.transform.position += new Vector3(0, 10, 0);
        camera.AddComponent<Camera>();
        Add<PlayerFollowCamera>(camera, "_player", duck.transform);

        // Tutorial lane along x = 0, then the pond to the north.
        GameObject[] Ducklings(float x, float z, float step) => Enumerable.Range(0, 10)
            .Select(i => Add<Duckling>(Obj("Duckling " + (i + 1), x, z + i * step, "Duckling", 0.5f), "_progress", Progress, "DucklingSO", Progress.AllDucklings[i]).gameObject)
            .ToArray();
        // Tutorial ducklings stand at x = 0, z = 3 to 7.5 in steps of 0.5. Pond ducklings stand at
        // x = -8, z = 28 to 37.
        GameObject[] tutorialDucklings = Ducklings(0, 3, 0.5f);
        GameObject[] pondDucklings = Ducklings(-8, 28, 1);

        // The rock can be carried but not eaten. The key further up the lane has a wider 4 by 4
        // collider and its own tag.
        Item("Rock", 0, 13, eatable: false);
        Item("Key", 0, 18, tag: "Key", size: 4);
        // Both triggers use the IntroTrigger tag. One is at z = 11 in the lane and one at z = 25
        // beside the tutorial mama.
        Obj("Intro trigger", 0, 11, "IntroTrigger", 2);
        Obj("Explosion trigger", 0, 25, "IntroTrigger", 2);
        for (int i = 0; i < 5; i++)
        {
            // Trash lies at x = -4 and branches at x = -2, both at z = 28, 30, 32, 34 and 36.
            // Dropped branches stay fixed.
            Item("Trash " + (i + 1), -4, 28 + 2 * i);
            Item("Branch " + (i + 1), -2, 28 + 2 * i, fixedAfterDropping: true);
        }
        Item("Soap", 2, 28);
        Item("Soap 2", 2, 30);

        // One red material is shared by all three machines.
        var red = new Material { name = "Red light" };
        for (int m = 1; m <= 3; m++)
        {
            // The goop template sits at the origin with a 1 by 1 collider. It is passed to
            // Engine.Prefab and becomes the machine's _goopPrefab.
            GameObject goop = Obj("Goop " + m, size: 1);
            Add<GoopObject>(goop, "_rb", goop.AddComponent<Rigidbody>(), "_cleanAudio", Sound("Clean", goop));
            Engine.Prefab(goop);
            // Machines stand at x = 10, z = 44, 54 and 64.
            float z = 34 + 10 * m;
            GameObject machine = Obj("Machine " + m, 10, z, "Machine", 2);
            // Goop spawns near x = 5 inside a 10 by 10 bounds box. The five clog points run from z
            // - 1 to z + 1 in steps of 0.5 at x = 9. MAX_GOOP_AMOUNT is 2.
            Add<Machine>(machine, "_progress", Progress, "_achievementManager", achievementManager,
                "bulb", Lamp("Bulb", machine), "Robot_Light", Lamp("Robot light", machine),
                "_goopSpawnPoint", Obj("Goop spawn point", 9, z, parent: machine.transform).transform,
                "_goopSpawn", Obj("Goop of machine " + m, 5, z).transform,
                "_goopBounds", Obj("Goop bounds", 5, z, size: 10).GetComponent<Collider>(),
                "_goopPrefab", goop.GetComponent<GoopObject>(), "_redLight", red,
                "_successAudio", Sound("Success", machine), "MAX_GOOP_AMOUNT", 2,
                "_clogPoints", Enumerable.Range(0, 5).Select(i => Obj("Clog point", 9, z - 1 + i * 0.5f, parent: machine.transform).transform).ToArray());
            // Five branches per machine are stacked at one spot, x = 6 level with the machine.
            for (int i = 0; i < 5; i++) Item("Branch", 6, z, fixedAfterDropping: true);
        }

        // The indicator is measured in screen pixels, centred on a 1920 by 1080 screen. It starts
        // hidden and is shared by both mamas.
        RectTransform indicator = new GameObject("Indicator").AddComponent<RectTransform>();
        indicator.position = new Vector3(960, 540, 0);
        indicator.sizeDelta = new Vector2(100, 100);
        indicator.gameObject.SetActive(false);
        // Status prints THE END once something activates this object.
        GameObject ending = Obj("Ending");
        ending.SetActive(false);
        // The trigger object and its visual are separate. A hidden mama also has its collider off,
        // so the duck cannot trigger it until something enables it.
        MamaDuck Mama(string name, float x, float z, bool visible)
        {
            GameObject mama = Obj(name, x, z, size: 1.5f);
            GameObject visual = Obj(name + " visual", x, z);
            visual.SetActive(visible);
            mama.GetComponent<Collider>().enabled = visible;
            return Add<MamaDuck>(mama, "_progress", Progress, "_inputActions", Actions, "_achievementManager", achievementManager,
                "_mamaDuck", visual, "_quackAudio", Sound("Mama quack", mama), "_indicatorUI", indicator,
                "_triggerCollider", mama.GetComponent<Collider>(), "_endingManager", ending);
        }
        // The tutorial mama is visible at (3, 25). The final mama at (0, 48) starts hidden.
        MamaDuck tutorialMama = Mama("Mama Duck (tutorial)", 3, 25, true);
        Mama("Mama Duck", 0, 48, false);

        // While the box is inactive, its child text is not active in hierarchy, so Status omits
        // the "says" part.
        GameObject box = Obj("Dialogue box");
        var text = Obj("Dialogue text", parent: box.transform).AddComponent<TextMeshProUGUI>();
        box.SetActive(false);
        // Six gates without colliders lie along x = 0 at z = 9, 12, 15, 18, 21 and 24, in tutorial
        // order.
        GameObject[] gates = new[] { "Collect ducklings", "Take object", "Let go", "Dive", "Eat object", "Quack" }
            .Select((step, i) => Obj("Gate: " + step, 0, 9 + 3 * i)).ToArray();
        GameObject tutorial = Obj("Tutorial");
        Add<TutorialManager>(tutorial, "_playerController", player, "_inputActions", Actions, "_progress", Progress,
            "_mamaDuck", tutorialMama, "_allDucklings", tutorialDucklings, "_allSceneDucklings", pondDucklings,
            "_explosionSound", Sound("Explosion", tutorial), "_mamaDuckConvo", box, "_textDialogue", text,
            "_mamaDuckTextsIntro", new[] { "You found my ducklings!", "Take the rock, then dive.", "Boom! Clog the machines!" },
            "_cols", gates, "_col_CollectDucklings", gates[0], "_col_TakeObject", gates[1], "_col_LetGo", gates[2],
            "_col_Dive", gates[3], "_col_EatObject", gates[4], "_col_Quack", gates[5]);
    }

    /// <summary>
    /// A size of 0 adds no collider; a positive size gives a size × 1 × size box.
    /// </summary>
    private static GameObject Obj(string name, float x = 0, float z = 0, string tag = "Untagged", float size = 0, Transform parent = null)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, 0, z);
        // Parenting after placing keeps the world position, so x and z stay world coordinates even
        // for child objects.
        go.transform.SetParent(parent);
        if (size > 0) go.AddComponent<Collider>().size = new Vector3(size, 1, size);
        return go;
    }

    /// <summary>
    /// Every item gets a Rigidbody, an Interactable marked carriable and a highlight child placed
    /// at the item.
    /// </summary>
    private static GameObject Item(string name, float x, float z, bool eatable = true, bool fixedAfterDropping = false, string tag = "Interactable", float size = 1)
    {
        GameObject go = Obj(name, x, z, tag, size);
        go.AddComponent<Rigidbody>();
        Add<Interactable>(go, "Carriable", true, "Eatable", eatable, "FixedAfterDropping", fixedAfterDropping,
            "_interactHelper", Obj(name + " highlight", x, z, parent: go.transform), "collider", go.GetComponent<Collider>());
        return go;
    }

    private static InputActionReference Reference(InputAction action)
    {
        var reference = ScriptableObject.CreateInstance<InputActionReference>();
        reference.action = action;
        return reference;
    }

    private static AudioSource Sound(string name, GameObject owner)
    {
        var source = Obj(name, parent: owner.transform).AddComponent<AudioSource>();
        // The clip carries the sound's name as well.
        source.clip = new AudioClip { name = name };
        return source;
    }
    private static GameObject Lamp(string name, GameObject machine) => Obj(name, parent: machine.transform).AddComponent<MeshRenderer>().gameObject;

    /// <summary>
    /// Adds the component and sets its serialized fields by name, as the engine's serializer does.
    /// </summary>
    private static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        // Fields come as name–value pairs. Names are looked up on T itself, so each must be a
        // field of T.
        T component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }
}
