// The host: plays Unity's part for the scripts in src/. It builds the scenes with every field wired
// as the Inspector would, then runs the commands read from standard input, one a line.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Reads one command a line until input ends or a script calls Application.Quit, whose quitting
    /// hook set here stops the loop before the next line is read.
    /// </summary>
    static void Main()
    {
        var quit = false;
        Application.quitting = () => quit = true;
        BuildMenu();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                // Empty entries are dropped, so extra spaces make no empty words and a blank line
                // gives none, which Run ignores.
                Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // A script method called through reflection has its exception wrapped, so the
                // inner message is the one printed; a failing line does not end the loop.
                Console.WriteLine($"cannot run '{line}': {(e.InnerException ?? e).Message}");
            }
        }
    }

    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    // As the Inspector is filled in: each GameObject field still empty gets an object of its name.
    static void Wire(Component component, Transform parent, bool active)
    {
        foreach (var field in component.GetType().GetFields().Where(f => f.FieldType == typeof(GameObject) && f.GetValue(component) == null))
            field.SetValue(component, Make(field.Name, parent, active));
    }

    public static void BuildMenu()
    {
        // Every scene load, whatever its name, builds the same level, after the root objects not
        // kept with DontDestroyOnLoad are gone.
        SceneManager.sceneLoaded = BuildLevel;
        // The canvas stays inactive while its tree is built: MainMenu gets Awake at once on
        // AddComponent, before Wire fills its fields, and OnEnable only when the canvas is
        // switched on below.
        var canvas = Make("Canvas", null, false).transform;
        var menu = Make("MainMenu", canvas).AddComponent<MainMenu>();
        Wire(menu, canvas, false);
        menu.BlackScreen.SetActive(true);
        menu.BlackScreen.AddComponent<Image>().color = new Color(0, 0, 0, 1);
        Make("ExitBox", menu.exitPanel.transform);
        Make("SettingBox", menu.settingPanel.transform);
        // The settings panel is still inactive, so Setting gets no OnEnable yet; its own
        // GameObject fields are made active and show along with the panel.
        Wire(menu.settingPanel.AddComponent<Setting>(), menu.settingPanel.transform, true);
        var levels = menu.levelSelection.AddComponent<LevelSelection>();
        // Shares the menu's environment object rather than wiring a second one.
        levels.envSelection = menu.envSelection;
        levels.loadingPanel = Make("LoadingPanel", canvas, false);
        levels.progressBar = Make("ProgressBar", levels.loadingPanel.transform).AddComponent<Image>();
        levels.levelButtons = Enumerable.Range(1, 4).Select(i =>
        {
            var button = Make("Level" + i, levels.transform).AddComponent<Button>();
            Make("Open", button.transform);
            Make("Locked", button.transform);
            return button;
        }).ToArray();
        var promo = Make("PromoTile", canvas);
        promo.AddComponent<Image>().enabled = false;
        Make("PromoText", promo.transform, false);
        promo.AddComponent<JSONDemo>();
        // Sends OnEnable to each behaviour in the canvas tree that is now active in the hierarchy;
        // those on panels still inactive get none.
        canvas.gameObject.SetActive(true);
        Make("SoundManager").AddComponent<SoundManager>();
    }

    static Transform At(GameObject gameObject, float x, float y, float z)
    {
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject.transform;
    }

    /// <summary>Either environment: the enemy patrols between three way points, a wall stands between it and the player.</summary>
    public static void BuildLevel(string scene)
    {
        // At (0, 3, 40) with radius 2, the player's sphere starts about 38 units from the eyes
        // along z, beyond the default sight range of 20.
        var player = Make("Player");
        player.tag = "Player";
        At(player, 0, 3, 40);
        player.AddComponent<SphereCollider>().radius = 2;
        At(Make("Wall"), -18, 3, 12).gameObject.AddComponent<SphereCollider>().radius = 3;
        // AddComponent sends Awake at once, so the states exist before the eyes, agent and way
        // points are set; Start, which begins the eye sweep, waits for the first frame.
        var enemy = Make("Enemy").AddComponent<StatePatternEnemy>();
        enemy.eye1 = At(Make("Eye1", enemy.transform), -0.2f, 1.7f, 0.3f);
        enemy.eye2 = At(Make("Eye2", enemy.transform), 0.2f, 1.7f, 0.3f);
        enemy.MuzzlePoint = At(Make("Muzzle", enemy.transform), 0.3f, 1.4f, 0.6f);
        // Added after StatePatternEnemy on the same object, so in each frame the patrol sets the
        // destination before the agent's Update moves toward it.
        enemy.navMeshAgent = enemy.gameObject.AddComponent<NavMeshAgent>();
        enemy.animator = enemy.gameObject.AddComponent<Animator>();
        enemy.wayPoints = new[] { At(Make("WayPoint1"), 0, 0, 0), At(Make("WayPoint2"), -10, 0, 0), At(Make("WayPoint3"), -10, 0, -10) };
        Make("MiniMapCam").AddComponent<MiniMapCam>().target = player.transform;
        Make("SoundManager").AddComponent<SoundManager>();
    }

    /// <summary>
    /// Active objects sort first and the sort is stable, so the earliest made active object of that
    /// name wins; with none, First throws and Main prints the error.
    /// </summary>
    static GameObject Find(string name) => Engine.objects.OrderBy(g => !g.activeInHierarchy).First(g => g.name == name);

    static void Run(string[] words)
    {
        if (words.Length == 0)
            return;
        if (words[0] == "wait")
            Engine.Run(float.Parse(words[1]));
        else if (words[0] == "move")
            Find(words[1]).transform.position = new Vector3(float.Parse(words[2]), float.Parse(words[3]), float.Parse(words[4]));
        else if (words[0] == "show")
            foreach (var root in Engine.objects.Where(g => !g.transform.parent))
                Show(root.transform, "");
        else
        {
            // A click: the method on a component of that type, an active one where there is one.
            var name = words[0].Split('.');
            var component = Engine.objects.OrderBy(g => !g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == name[0])
                ?? throw new ArgumentException("no component " + name[0]);
            var method = component.GetType().GetMethod(name[1]) ?? throw new ArgumentException("no method " + words[0]);
            var parameters = method.GetParameters();
            // Each further word becomes the matching parameter: a GameObject one by name through
            // Find, any other through Convert.ChangeType, as "2" to an int; a word count other
            // than the parameter count makes the call throw.
            method.Invoke(component, words.Skip(1).Select((word, i) => parameters[i].ParameterType == typeof(GameObject) ? Find(word) : Convert.ChangeType(word, parameters[i].ParameterType)).ToArray());
        }
    }

    static void Show(Transform transform, string indent)
    {
        // Public fields of primitive, string or interface type are listed, an interface one by its
        // value's class name, as currentState=PatrolState.
        var fields = transform.gameObject.GetComponents<Component>().Where(c => c is not Transform).Select(c => c.GetType().Name + "(" + string.Join(", ",
            c.GetType().GetFields().Where(f => !f.IsStatic && (f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType.IsInterface))
                .Select(f => f.Name + "=" + (f.FieldType.IsInterface ? f.GetValue(c)?.GetType().Name : f.GetValue(c)))) + ")");
        // on or off is the object's own flag, not its hierarchy; the position is the world one.
        Console.WriteLine($"{indent}{transform.name} {(transform.gameObject.activeSelf ? "on" : "off")} {transform.position} {string.Join(" ", fields)}");
        for (int i = 0; i < transform.childCount; i++)
            Show(transform.GetChild(i), indent + "  ");
    }
}
