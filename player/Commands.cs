// The typed commands of the start: wait, click, drag, touch, key, text, home, tree, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Turns one typed line at a time into input calls and counts the frames that must pass before the
/// next line is taken. Program calls Run only while Idle is true, and calls FramePassed once after
/// each frame, so a command that queues work or sets a wait holds back the rest of the input.
/// </summary>
public class Commands
{
    /// <summary>
    /// Frames still to pass before Idle is true. wait sets it, with 1 when no number is given, and
    /// click sets it to 2. It only counts down on frames when perFrame is empty.
    /// </summary>
    int waitFrames;
    /// <summary>
    /// Actions that run one per frame, in the order they were queued. drag and home fill it, and
    /// any entry left keeps Idle false.
    /// </summary>
    readonly Queue<Action> perFrame = new Queue<Action>();

    public bool Idle { get { return waitFrames <= 0 && perFrame.Count == 0; } }

    /// <summary>
    /// A queued action takes the frame ahead of the wait counter. A drag queues 13 actions, so it
    /// is Idle again after 13 calls.
    /// </summary>
    public void FramePassed()
    {
        if (perFrame.Count > 0) perFrame.Dequeue()();
        else if (waitFrames > 0) waitFrames--;
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same under any system locale. Bad text
    /// throws FormatException, which Run reports.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Applies one command; false when it asks to quit.</summary>
    public bool Run(string line)
    {
        // Runs of spaces collapse here. The later string.Join puts back single spaces, so "click A
        // B" looks for the path "A B".
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped and never end the program.
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                // "wait 0", or a negative count, leaves Idle true at once.
                case "wait": waitFrames = w.Length > 1 ? int.Parse(w[1]) : 1; break;
                // A path that is exactly "GUI" or starts with "GUI/" goes whole to GUI.Press; any
                // other path must resolve through Find. A bare "click" throws
                // IndexOutOfRangeException when it reads w[1], and that is reported below.
                case "click" when w[1] == "GUI" || w[1].StartsWith("GUI/"): GUI.Press(string.Join(" ", w.Skip(1))); waitFrames = 2; break;
                case "click": Input.Click(Require(string.Join(" ", w.Skip(1)))); waitFrames = 2; break;
                // The object path is the single word w[1], so a drag cannot name an object whose
                // path holds a space. The next four words are the from x, from y, to x and to y
                // screen coordinates.
                case "drag": Drag(Require(w[1]), new Vector2(F(w[2]), F(w[3])), new Vector2(F(w[4]), F(w[5]))); break;
                // Takes a touch id, x, y and a TouchPhase name matched without case, so "began"
                // works.
                case "touch": Input.AddTouch(int.Parse(w[1]), new Vector2(F(w[2]), F(w[3])), Enum.Parse<TouchPhase>(w[4], true)); break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(w[1], true)); break;
                // Text goes to the GUI while no touch-screen keyboard is open, and to that
                // keyboard otherwise.
                case "text" when TouchScreenKeyboard.open == null: GUI.Type(string.Join(" ", w.Skip(1))); break;
                case "text": TouchScreenKeyboard.Type(string.Join(" ", w.Skip(1))); break;
                // The pause starts now and the resume is queued, so exactly one frame passes while
                // paused.
                case "home": Engine.ApplicationPause(true); perFrame.Enqueue(() => Engine.ApplicationPause(false)); break;
                case "tree": Console.Write(Tree(w.Length > 1 ? string.Join(" ", w.Skip(1)) : null)); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        return true;
    }

    /// <summary>
    /// Turns a failed Find into an ArgumentException, so Run prints a bad command instead of
    /// passing null on.
    /// </summary>
    GameObject Require(string path)
    {
        GameObject go = Find(path);
        if (go == null) throw new ArgumentException("no active object at " + path);
        return go;
    }

    // Presses on the object, moves the mouse from one screen point to the other over ten frames, releases.
    void Drag(GameObject target, Vector2 from, Vector2 to)
    {
        Input.MoveMouse(from);
        Input.Press(target, true);
        // Keeps the mouse at the start point for the first frame after the press, before any
        // movement.
        perFrame.Enqueue(() => Input.MoveMouse(from));
        for (int i = 1; i <= 10; i++)
        {
            // i/10 runs from 0.1 to 1.0, so the last step lands exactly on `to`. From (0,0) to
            // (100,0) this gives 10, 20, … 100.
            Vector2 p = Vector2.Lerp(from, to, i / 10f);
            perFrame.Enqueue(() => Input.MoveMouse(p));
        }
        perFrame.Enqueue(() => Input.Press(target, false));
        // An empty action that adds one frame after the release before Idle is true again.
        perFrame.Enqueue(() => { });
    }

    /// <summary>The active object at a hierarchy path such as "Root/Child/Grandchild" ("Child#2": the second active child of that name).</summary>
    public static GameObject Find(string path)
    {
        // Leading and trailing slashes are ignored. The first part is matched against root names
        // only, so a root cannot be picked with "#n".
        string[] parts = path.Trim('/').Split('/');
        // Each root with that name is tried in turn, and the first one whose child path resolves
        // wins.
        foreach (GameObject root in Roots().Where(r => r.name == parts[0]))
        {
            Transform t = Walk(root.transform, parts, 1);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    // The child path parts[i..] under t; a name may itself hold '/' (it then spans several parts).
    static Transform Walk(Transform t, string[] parts, int i)
    {
        if (i == parts.Length) return t;
        // Counts the active children seen so far under each name, so "#n" means the n-th active
        // child with that name in sibling order.
        var seen = new Dictionary<string, int>();
        foreach (Transform c in t.Cast<Transform>().Where(c => c.gameObject.activeSelf))
        {
            int n = seen[c.name] = seen.GetValueOrDefault(c.name) + 1;
            // Tries every way of grouping the remaining parts into one name. For parts [Root, x,
            // y], a child named "x/y" matches at k = 3. If the deeper walk fails, the next
            // grouping or child is tried.
            for (int k = i + 1; k <= parts.Length; k++)
            {
                string part = string.Join("/", parts, i, k - i);
                // A plain name matches any child of that name, trying them in order. "Name#n"
                // matches only the n-th one.
                if ((part == c.name || part == c.name + "#" + n) && Walk(c, parts, k) is Transform found) return found;
            }
        }
        return null;
    }

    static IEnumerable<GameObject> Roots()
    {
        // Objects with no parent, that is the tops of the scene hierarchy.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
    }

    /// <summary>The active objects (under a path): path, components, texts, sprites, positions.</summary>
    public static string Tree(string path)
    {
        var sb = new StringBuilder();
        // A path that does not resolve gives no objects, but the GUI controls under that prefix
        // are still listed.
        IEnumerable<GameObject> tops = path == null ? Roots() : new[] { Find(path) }.Where(g => g != null);
        foreach (GameObject go in tops)
            Print(go, path == null ? go.name : path.Trim('/'), sb);
        // A GUI control is kept when its text starts with the trimmed path. This is a plain string
        // prefix, so "A" also keeps "AB…".
        foreach (string control in GUI.drawn.Where(c => path == null || c.StartsWith(path.Trim('/'))))
            sb.Append(control).Append('\n');
        return sb.ToString();
    }

    /// <summary>
    /// Writes one line per object: its path, its world position to at most two decimals, and a
    /// bracketed list of its components other than Transform. It then recurses into active
    /// children, adding "/" and the child's name to the path.
    /// </summary>
    static void Print(GameObject go, string path, StringBuilder sb)
    {
        Vector3 p = go.transform.position;
        sb.Append(path).Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
        var parts = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Transform) continue;
            string s = c.GetType().Name;
            // Disabled Behaviours and Renderers get "[off]" after the type name.
            if ((c is Behaviour b && !b.enabled) || (c is Renderer r && !r.enabled)) s += "[off]";
            if (c is TextMesh tm) s += " \"" + tm.text + "\"";
            if (c is UnityEngine.UI.Text t) s += " \"" + t.text + "\"";
            if (c is SpriteRenderer sr && sr.sprite != null) s += " sprite=" + sr.sprite.name + Alpha(sr.color);
            if (c is UnityEngine.UI.Image im && im.sprite != null) s += " sprite=" + im.sprite.name + Alpha(im.color);
            if (c is AudioSource a && a.clip != null) s += " clip=" + a.clip.name + (a.isPlaying ? " playing" : "");
            if (c is Animation an) s += an.isPlaying ? " playing" : "";
            if (c is ParticleSystem ps) s += ps.isPlaying ? " playing" : "";
            if (c is Animator am && am.runtimeAnimatorController != null) s += " state=" + State(am);
            parts.Add(s);
        }
        if (parts.Count > 0) sb.Append(" [").Append(string.Join(", ", parts)).Append(']');
        sb.Append('\n');
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Print(child.gameObject, path + "/" + child.name, sb);
    }

    /// <summary>
    /// The alpha is printed only when it is below 1, for example " alpha=0.5".
    /// </summary>
    static string Alpha(Color c) { return c.a < 1f ? string.Format(CultureInfo.InvariantCulture, " alpha={0:0.##}", c.a) : ""; }

    /// <summary>
    /// Returns the name of the first controller clip that layer 0's current state matches by name,
    /// or "-" when none matches.
    /// </summary>
    static string State(Animator am)
    {
        foreach (AnimationClip clip in am.runtimeAnimatorController.animationClips)
            if (am.GetCurrentAnimatorStateInfo(0).IsName(clip.name)) return clip.name;
        return "-";
    }
}
