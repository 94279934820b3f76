// The host: plays Unity's part for the game's scripts. Options --data, --persistent, --platform, --device; then one
// command a line on standard input (see README.md). It starts in scene lev2.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static void Main(string[] args)
    {
        Start(args);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Run(line)) break;
    }

    public static void Start(params string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            if (args[i] == "--data") Application.dataPath = value;
            else if (args[i] == "--persistent") Application.persistentDataPath = value;
            else if (args[i] == "--platform") Application.platform = Enum.Parse<RuntimePlatform>(value, true);
            else if (args[i] == "--device") SystemInfo.deviceUniqueIdentifier = value;
        }
        Engine.quit = false;
        Input.touch = null;
        Input.axes.Clear();
        Array.Clear(Input.held);
        Array.Clear(Input.was);
        Stage.Register();
        Run("scene lev2");
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; false once the game has quit.</summary>
    public static bool Run(string line)
    {
        string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        try
        {
            switch (w[0])
            {
                case "scene":
                    Scenes.Load(w[1], "lvl", w.Length > 2 ? w[2] : string.Empty);
                    Engine.pendingScene = null;
                    Engine.LoadScene(w[1]);
                    Engine.Frame();
                    break;
                case "frames":
                    for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0 && !Engine.quit; i--) Engine.Frame();
                    break;
                case "mouse": Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0); break;
                case "down": Input.held[int.Parse(w[1])] = true; break;
                case "up": Input.held[int.Parse(w[1])] = false; break;
                case "click":
                    Run($"mouse {w[2]} {w[3]}");
                    Run($"down {w[1]}");
                    Run("frames");
                    Run($"up {w[1]}");
                    Run("frames");
                    break;
                case "axis": Input.axes[string.Join(" ", w[1..^1])] = F(w[^1]); break;
                case "key": Input.keysDown.Add(w[1]); break;
                case "touch":
                    Input.touch = w[1] == "none" ? null : new Touch { phase = Enum.Parse<TouchPhase>(w[1]), position = new Vector2(F(w[2]), F(w[3])) };
                    if (Input.touch is Touch touch) Input.mousePosition = touch.position;
                    break;
                case "button":
                    Button button = Find(w[1]).GetComponent<Button>();
                    if (button.enabled && button.gameObject.activeInHierarchy) button.onClick.Invoke();
                    else Console.WriteLine($"button {w[1]} is off");
                    break;
                case "type":
                    InputField field = Find(w[1]).GetComponent<InputField>();
                    field.text = string.Join(" ", w[2..]);
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "trigger":
                    Engine.Send(Find(w[1]), "OnTriggerEnter2D", Find(w[2]).GetComponent<Collider2D>());
                    Engine.Send(Find(w[2]), "OnTriggerEnter2D", Find(w[1]).GetComponent<Collider2D>());
                    break;
                case "collide":
                    Vector2 speed = new Vector2(w.Length > 3 ? F(w[3]) : 0, 0);
                    Engine.Send(Find(w[1]), "OnCollisionEnter2D", new Collision2D { gameObject = Find(w[2]), relativeVelocity = speed });
                    Engine.Send(Find(w[2]), "OnCollisionEnter2D", new Collision2D { gameObject = Find(w[1]), relativeVelocity = speed });
                    break;
                case "move":
                    Transform moved = Find(w[1]).transform;
                    moved.position = new Vector3(F(w[2]), F(w[3]), moved.position.z);
                    break;
                case "show":
                    foreach (GameObject o in Engine.objects.Where(o => w.Length < 2 || o.name == string.Join(" ", w[1..])).ToList())
                        Console.WriteLine(Show(o));
                    break;
                default:
                    Console.WriteLine("unknown command: " + w[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"cannot run \"{line}\": {e.Message}");
        }
        if (Engine.quit) Console.WriteLine("[quit]");
        return !Engine.quit;
    }

    /// <summary>The active object of that name, else any.</summary>
    public static GameObject Find(string name) =>
        Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy) ?? Engine.objects.FirstOrDefault(o => o.name == name);

    static string Show(GameObject o)
    {
        Transform t = o.transform;
        string line = FormattableString.Invariant($"{o.name} [{o.tag}] {(o.activeInHierarchy ? "on" : "off")} {t.position} {t.eulerAngles.z:0.##}°{(t.localScale.x == 1 && t.localScale.y == 1 ? "" : " scale " + (Vector2)t.localScale)}");
        return string.Join("; ", new[] { line }.Concat(o.components.Select(c => c.Show()).Where(s => s != null)));
    }
}
