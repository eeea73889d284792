// The Unity player's part: loads one small level built from the game's own classes, as a scene would
// hold it, and plays it from input lines (see the README for the commands).
using System;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game without a window: Main builds the level once through Load, then Run turns each
/// input line into input state and frames. The readme made with the level is what inspect draws.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set anew by each Build call and read only by inspect.
    /// </summary>
    static Readme readme;

    public static void Main()
    {
        Load();
        string line;
        // Stops at end of input or once a script has set Player.quit, for example through
        // Application.Quit. The next line is read only while quit is false.
        while (!Player.quit && (line = Console.ReadLine()) != null) {
            Run(line);
        }
    }

    /// <summary>
    /// Player.Load drops every object not kept, runs Build, then wakes the new scripts. The printed
    /// list is the objects that survived from before, so the first load prints no names.
    /// </summary>
    public static void Load() => Console.WriteLine("level loaded; kept: " + string.Join(", ", Player.Load(Build)));

    /// <summary>
    /// Runs one input line: most run one frame, wait and hold run more, show, inspect and load run none.
    /// </summary>
    public static void Run(string line)
    {
        // Splits at most once, so "hold W 30" gives the command "hold" and the rest "W 30", while
        // "type" keeps its text whole, inner spaces included.
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        var rest = words.Length > 1 ? words[1] : "";
        var arguments = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Words that are not numbers become NaN rather than being dropped, so count is the number
        // of words: "hold W 30" gives [NaN, 30] and a count of 2.
        var numbers = Array.ConvertAll(arguments, w => float.TryParse(w, out var n) ? n : float.NaN);
        var count = numbers.Length;
        // The first argument names a KeyCode. Enum.TryParse is case-sensitive here and also takes
        // a digit string, so "key Return" and "key 1" both press Return, while "key None" is
        // refused.
        var keyKnown = Enum.TryParse(count > 0 ? arguments[0] : "", out KeyCode key) && key != KeyCode.None;
        switch (words[0]) {
            case "wait" when count == 1:
                // "wait 60" runs 60 frames, which is one second of Time.time at 60 frames a
                // second.
                Frames((int)numbers[0]);
                break;
            case "key" when keyKnown:
                // A press lasts one frame: Input.EndFrame clears pressed at the end of the frame
                // that runs next.
                Input.pressed.Add(key);
                Frames(1);
                break;
            // "hold W 30" keeps W down through 30 frames, with GetKey true in each, then lets it
            // go without running another frame.
            case "hold" when keyKnown && count == 2:
                Input.held.Add(key);
                Frames((int)numbers[1]);
                Input.held.Remove(key);
                break;
            case "type":
                // The text lasts exactly one frame; a focused input field appends it in its
                // LateUpdate.
                Input.inputString = rest;
                Frames(1);
                break;
            case "mouse" when count == 2:
                // The position stays set across later frames until the next mouse line.
                Input.mousePosition = new Vector3(numbers[0], numbers[1]);
                Frames(1);
                break;
            case "down" when count == 1:
                Input.buttonsDown.Add((int)numbers[0]);
                Frames(1);
                break;
            case "up" when count == 1:
                Input.buttonsUp.Add((int)numbers[0]);
                Frames(1);
                break;
            case "click" when count == 1:
                // A click takes two frames: the button goes down in the first and up in the
                // second, and each lasts only its own frame.
                Run("down " + rest);
                Run("up " + rest);
                break;
            case "scroll" when count == 1:
                // Only the vertical wheel is set, and it is cleared after the frame.
                Input.mouseScrollDelta = new Vector2(0, numbers[0]);
                Frames(1);
                break;
            case "show":
                Console.Write(Player.Show());
                break;
            case "inspect" when count == 0 || count == 2:
                // Draws the readme's editor once without running a frame. "inspect 10 25" also
                // clicks at x 10, y 25 for that draw, so a button whose row spans that y returns
                // true.
                GUI.Draw(Editor.CreateEditor(readme).OnInspectorGUI, count == 2 ? new Vector2(numbers[0], numbers[1]) : (Vector2?)null);
                break;
            case "load":
                Load();
                break;
            default:
                Console.WriteLine("can't read this line, skipped: " + line);
                break;
        }
    }

    static void Frames(int count)
    {
        // Stops early once a frame sets quit, so the rest of a long wait is skipped.
        for (var i = 0; i < count && !Player.quit; i++) {
            Player.Frame();
        }
    }

    /// <summary>
    /// The level, as the scene loader builds it: objects, components, and their serialized fields.
    /// </summary>
    static void Build()
    {
        // The command field's TextInput gets the field's own InputField and the Text of a separate
        // Suggestion object.
        var commandField = Make("Command field", 0, 0, tag: "TextField");
        Add<TextInput>(commandField, ("inputField", commandField.AddComponent<InputField>()),
            ("autocomplete", Make("Suggestion", 0, 0).AddComponent<Text>()));

        // The numbers after the colour are hack cost, ticks to hack and earnings per cycle. The
        // root is tagged RootNode and flagged as the player's root; the DB is flagged as the win
        // node.
        var root = MakeNode("Root", -12, 0, Color.gray, 0, 1, 5, tag: "RootNode", root: true);
        var relay = MakeNode("Relay", -4, 6, Color.cyan, 10, 3, 2);
        var pc = MakeNode("PC", -4, -6, Color.cyan, 15, 3, 3);
        var router = MakeNode("Router", 4, -2, Color.cyan, 20, 4, 3);
        var db = MakeNode("DB", 12, 4, Color.blue, 30, 4, 5, win: true);
        // The root also gets a two-point vertical line from y -2 to y 2 at its own x, and a test
        // value of 0.5, both set into Node's own fields.
        var line = root.gameObject.AddComponent<LineRenderer>();
        line.SetPosition(0, new Vector3(-12, -2));
        line.SetPosition(1, new Vector3(-12, 2));
        Set(root, ("line", line), ("test", 0.5f));
        // The links form this graph: root to relay and PC, relay and PC to router, and relay and
        // router to DB.
        Link(root, relay);
        // Link returns the signal object it made; this root-to-PC signal is handed to the spawner
        // below.
        var firstLink = Link(root, pc);
        Link(relay, router);
        Link(pc, router);
        Link(relay, db);
        Link(router, db);

        var seeker = Make("Seeker", 4, -2);
        seeker.AddComponent<MeshRenderer>().material = new Material { name = "Seeker", color = Color.red };
        // The seeker starts at the router, two links away from the root.
        Add<SeekerAI>(seeker, ("startingNode", router), ("moveSpeed", 8f), ("ticksBetweenActions", 5));

        var rig = Make("Camera rig", 0, 0);
        // The lens of 70 replaces the camera's own 60 for show and the mouse raycast, because
        // Camera takes the field of view from the live virtual camera.
        var lens = Add<CinemachineVirtualCamera>(rig, ("m_Lens", new LensSettings { FieldOfView = 70 }));
        Add<CameraSystem>(rig, ("virtualCamera", lens), ("rootNode", root.transform), ("useEdgeScrolling", true), ("useDragPanning", true));
        // Made as a child of the rig, at world position (0, 0, -30). The MainCamera tag is what
        // Camera.main looks for, so mouse-over and the screen position in show depend on it.
        Make("Main camera", 0, 0, -30, rig.transform, "MainCamera").AddComponent<Camera>();

        var game = Make("Game", 0, 0);
        Add<GameManager>(game, ("secondsPerTick", 1f));
        Add<PlayerController>(game, ("costToPing", 5), ("costToProxy", 10), ("costToCut", 5));
        Add<UIResource>(game, ("resourceDisp", Label("Resources", "")), ("costsDisp", Label("Costs", "")), ("pcNode", pc), ("dbNode", db),
            ("victoryText", Label("Victory", "ACCESS GRANTED: the database is yours").gameObject),
            ("defeatText", Label("Defeat", "ROOT COMPROMISED: you have been traced").gameObject));

        Add<ConnectionIndicatorSpawner>(Make("Spawner", -12, -10), ("indicator", firstLink));
        Make("Keeper", 0, 0).AddComponent<DontDestroy>();

        // A Readme is not a GameObject, so frames and show never see it; only inspect uses it.
        readme = new Readme {
            name = "Readme", icon = new Texture2D(128, 128), title = "How to play",
            sections = new[] {
                new Readme.Section { heading = "Goal", text = "Hack the database before the seeker reaches your root." },
                new Readme.Section { heading = "Commands", text = "Return, then su ping, su hack or su proxy.", linkText = "More help", url = "https://example.org/help" },
            },
        };
    }

    /// <summary>
    /// Each node gets a renderer, a sphere collider of radius 1.5 that the mouse raycast hits, the
    /// select effect, and a "[selected]" text two units above it. That text is the node's child,
    /// and Node holds it as Selected.
    /// </summary>
    static Node MakeNode(string name, float x, float y, Color colour, int hackCost, int ticksToHack, int earnings,
        string tag = "Untagged", bool root = false, bool win = false)
    {
        var node = Make(name, x, y, tag: tag);
        node.AddComponent<MeshRenderer>().material = new Material { name = name, color = colour };
        node.AddComponent<SphereCollider>().radius = 1.5f;
        node.AddComponent<MouseSelectEffect>();
        var selected = Make(name + " selected", x, y + 2, parent: node.transform).AddComponent<TextMeshPro>();
        selected.text = "[selected]";
        return Add<Node>(node, ("costToHack", hackCost), ("TicksToHack", ticksToHack), ("ResourcesPerCycle", earnings),
            ("TicksPerCycle", 1f), ("isPlayerRoot", root), ("isWinNode", win), ("Selected", selected));
    }

    /// <summary>
    /// Builds the connection object at the origin and a signal object on node A as its child, with
    /// the three materials ConnectionIndicator switches between. Returns the signal.
    /// </summary>
    static GameObject Link(Node a, Node b)
    {
        Add<NodeConnection>(Make(a.name + "-" + b.name, 0, 0), ("nodeA", a), ("nodeB", b));
        var indicator = Make(a.name + "-" + b.name + " signal", a.transform.position.x, a.transform.position.y, parent: a.transform);
        indicator.AddComponent<MeshRenderer>().material = new Material { name = "signal" };
        indicator.AddComponent<TrailRenderer>();
        Add<ConnectionIndicator>(indicator, ("nodeA", a.transform), ("nodeB", b.transform), ("normalMaterial", new Material()),
            ("hackedMaterial", new Material { color = Color.green }), ("hackInProgressMaterial", new Material { color = Color.blue }));
        return indicator;
    }

    static TextMeshProUGUI Label(string name, string text)
    {
        var label = Make(name, 0, 0).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The parent is set before the position, so x, y and z are world coordinates, which the
    /// Transform stores as an offset from the parent.
    /// </summary>
    static GameObject Make(string name, float x, float y, float z = 0, Transform parent = null, string tag = "Untagged")
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.parent = parent;
        made.transform.position = new Vector3(x, y, z);
        return made;
    }

    /// <summary>
    /// Adds a T and fills its fields in one call, returning it so nodes and the lens can be passed
    /// on.
    /// </summary>
    static T Add<T>(GameObject target, params (string field, object value)[] fields) where T : Component, new() =>
        Set(target.AddComponent<T>(), fields);

    /// <summary>
    /// Sets serialized fields as the Inspector would have them, private ones too.
    /// </summary>
    static T Set<T>(T component, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) {
            // The field is looked up on the static type T, so Set(root, ...) searches Node.
            // Type.GetField finds no private field of a base class, and a name that is not found
            // gives null, on which the call throws.
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
