/*
 * Runs the game scenes without the Unity editor. Main reads an optional assets folder and a scene
 * name, and Start resets StandIn and loads that scene through BuildScene. Each line on standard
 * input then goes to Exec, which steps frames, feeds mouse and key input, calls button methods,
 * writes members, loads scenes or dumps the hierarchy. Objects are addressed by the paths Find
 * accepts, and Click, Set and Convert resolve them the same way. Every error becomes an "error:"
 * line in the output, so a bad command never stops the run.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part of the Unity editor: builds the scene of a name (a method of Scenes), runs frames and
/// feeds input and inspector edits from commands, one a line.
/// </summary>
public static class Host
{
    public static void Main(string[] args)
    {
        string assets = null;
        int i = 0;
        // "--assets" counts only as the first argument and needs a value, so the scene name is
        // read from index 2 in that case and from index 0 otherwise.
        if (args.Length > 1 && args[0] == "--assets") { assets = args[1]; i = 2; }
        if (args.Length <= i)
        {
            Console.Error.WriteLine("usage: example [--assets DIR] SCENE < commands.txt");
            Environment.Exit(2);
        }
        Start(args[i], assets);
        string line;
        // Reads until end of input; each command's output is written as soon as that command
        // finishes.
        while ((line = Console.In.ReadLine()) != null)
        {
            var output = Exec(line);
            if (output.Length > 0) Console.Write(output);
        }
    }

    /// <summary>Resets the engine stand-in, points Application.dataPath at the assets, lists the scenes for the build and loads the scene.</summary>
    public static void Start(string scene, string assets = null)
    {
        StandIn.Reset();
        // With no --assets, the data path is the src folder that SourceFolder finds.
        Application.dataPath = Path.GetFullPath(assets ?? SourceFolder());
        StandIn.SceneBuilder = BuildScene;
        // Each public static method of Scenes becomes a build-settings entry whose path is the
        // method name, so every scene method can be loaded by name.
        UnityEditor.EditorBuildSettings.scenes = typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Select(m => new UnityEditor.EditorBuildSettingsScene { path = m.Name }).ToArray();
        StandIn.LoadScene(scene);
    }

    static string SourceFolder()
    {
        // Walks up from the executable's folder to the first ancestor that holds src/Game.csproj;
        // if there is none, falls back to src under the working directory.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src");
        return Path.Combine(Directory.GetCurrentDirectory(), "src");
    }

    static bool BuildScene(string name)
    {
        var method = typeof(Scenes).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
        // False tells the caller that no scene has this name; nothing has been created at that
        // point.
        if (method == null) return false;
        // The camera exists before the scene method runs, so scene code can already find an object
        // tagged MainCamera at z = -10.
        var camera = new GameObject("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        method.Invoke(null, null);
        return true;
    }

    /// <summary>An object by name or path of names; "name#N" picks the N-th (from 0) of several with that name.</summary>
    public static GameObject Find(string path)
    {
        // The last '#' splits the path, so "Ball#2" gives the third object named Ball, and an
        // index past the end gives null; a non-number after '#' throws, and Exec reports it.
        var at = path.LastIndexOf('#');
        if (at < 0) return StandIn.FindObject(path, true);
        return StandIn.FindObjects(path.Substring(0, at)).ElementAtOrDefault(int.Parse(path.Substring(at + 1)));
    }

    /// <summary>Runs one command and returns what it printed.</summary>
    public static string Exec(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' are comments and print nothing.
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        var output = new StringBuilder();
        try
        {
            switch (words[0])
            {
                case "frames":
                    for (int n = int.Parse(words[1]); n > 0; n--) StandIn.Step();
                    break;
                case "seconds":
                    // Steps until Time.time comes within 1e-4 of the target, so float rounding
                    // does not add an extra frame; "seconds 0.5" at time 0 stops once time reaches
                    // 0.4999.
                    for (float end = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture); Time.time < end - 1e-4f;) StandIn.Step();
                    break;
                case "mouse":
                    StandIn.SetMouse(Num(words[1]), Num(words[2]));
                    break;
                case "press":
                case "release":
                    StandIn.SetMouseButton(words[0] == "press");
                    break;
                case "key":
                    StandIn.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down");
                    break;
                case "click":
                    // Words after the method name are joined back with single spaces into one
                    // string argument; with none, a method that takes no parameters is looked up
                    // instead.
                    Click(Require(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    break;
                case "set":
                    Set(Require(words[1]), words[2], string.Join(" ", words.Skip(3)));
                    break;
                case "load":
                    // Unity's LoadScene completes on the next frame, so one step runs here before
                    // the next command.
                    SceneManager.LoadScene(words[1]);
                    StandIn.Step();
                    break;
                case "dump":
                    // With no path, every root object of the scene is dumped in turn.
                    if (words.Length > 1) Dump(Require(words[1]).transform, 0, output);
                    else foreach (var root in StandIn.SceneObjects().Where(g => g.transform.parent == null)) Dump(root.transform, 0, output);
                    break;
                default:
                    output.AppendLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // Methods called by reflection wrap their exceptions, so the inner message is shown
            // instead.
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            output.AppendLine("error: " + e.Message);
        }
        return output.ToString();
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Require(string path)
    {
        var go = Find(path);
        if (go == null) throw new ArgumentException("no object " + path);
        return go;
    }

    /// <summary>What a UI Button's onClick does: calls the public method on one of the object's components.</summary>
    static void Click(GameObject go, string methodName, string arg)
    {
        foreach (var c in go.GetComponents<Component>())
        {
            // The first component that has a public method with this name and 0 or 1 parameters
            // wins; overloads with other counts are skipped.
            var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            m.Invoke(m.IsStatic ? null : c, arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) });
            return;
        }
        throw new ArgumentException("no method " + methodName + " on " + go.name);
    }

    /// <summary>Sets a field or property (Component.member picks the component) as the inspector or a UI control would.</summary>
    static void Set(GameObject go, string member, string value)
    {
        // "active" is not a member: it switches the whole object on or off.
        if (member == "active") { go.SetActive(bool.Parse(value)); return; }
        var parts = member.Split('.');
        foreach (var c in go.GetComponents<Component>())
        {
            // With a "Type.member" path, only components whose type name equals the first part are
            // searched, and the last part names the member.
            if (parts.Length > 1 && c.GetType().Name != parts[0]) continue;
            var name = parts[parts.Length - 1];
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var p = c.GetType().GetProperty(name, flags);
            // A writable property, public or not, is used before a field of the same name.
            if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType)); return; }
            var f = c.GetType().GetField(name, flags);
            if (f != null) { f.SetValue(c, Convert(value, f.FieldType)); return; }
        }
        throw new ArgumentException("no member " + member + " on " + go.name);
    }

    static object Convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        // Enums are parsed without regard to case; "red" and "Red" both match.
        if (type.IsEnum) return Enum.Parse(type, value, true);
        if (type == typeof(LayerMask)) return (LayerMask)int.Parse(value);
        // GameObject and Component values are object paths resolved through Require, so a missing
        // object throws.
        if (type == typeof(GameObject)) return Require(value);
        if (typeof(Component).IsAssignableFrom(type)) return Require(value).GetComponent(type);
        // Everything else is parsed with the invariant culture, so "2.5" becomes 2.5f whatever the
        // system locale is.
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    static void Dump(Transform t, int depth, StringBuilder output)
    {
        // Two spaces per depth level; positions are world positions with at most two decimals,
        // such as "Ball (0, -3)".
        var pad = new string(' ', depth * 2);
        var p = t.position;
        output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2} ({3:0.##}, {4:0.##})", pad, t.gameObject.name,
            t.gameObject.activeSelf ? "" : " [inactive]", p.x, p.y));
        foreach (var c in t.GetComponents<Component>())
        {
            if (c is Transform) continue;
            var values = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => f.Name + "=" + Show(f.GetValue(c)));
            // Engine components (from the assembly that defines Component) also list their own
            // public readable, non-indexed properties, since their state is mostly held in
            // properties.
            if (c.GetType().Assembly == typeof(Component).Assembly)
                values = values.Concat(c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(x => x.CanRead && x.GetIndexParameters().Length == 0).Select(x => x.Name + "=" + Show(x.GetValue(c))));
            output.AppendLine(pad + "  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
        foreach (Transform child in t) Dump(child, depth + 1, output);
    }

    static string Show(object value)
    {
        // A destroyed Unity object compares equal to null through Unity's == operator, so it
        // prints "null" as well.
        if (value == null || value is UnityEngine.Object o && o == null) return "null";
        if (value is UnityEngine.Object obj) return string.IsNullOrEmpty(obj.name) ? obj.GetType().Name : obj.name;
        if (value is LayerMask mask) return mask.value.ToString();
        // Strings are handled before IEnumerable, so they are not printed character by character.
        if (value is string s) return "\"" + s + "\"";
        if (value is IEnumerable list)
        {
            var items = list.Cast<object>().ToList();
            // At most 12 items are shown; a 15-item array prints 12 items followed by " ... (15)".
            return "[" + string.Join(" ", items.Take(12).Select(Show)) + (items.Count > 12 ? " ... (" + items.Count + ")" : "") + "]";
        }
        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
