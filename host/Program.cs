/*
 * Drives the game from text commands. Main points the saves at a file, starts the scene, then
 * reads standard input line by line, echoes each line and passes its words to Command. Command
 * handles a fixed set of verbs itself. Any other word of the form Type.Method becomes a reflection
 * call on the first live component of that type, with its text arguments converted to the
 * parameter types. After each command other than show, wait and drag, one engine frame runs. Any
 * error prints as a line and the loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, runs frames until the game has loaded, then reads commands from
/// standard input, one a line, and prints what each did. The saves go to the file given as the
/// first argument (default playerprefs.txt in the current folder).
/// </summary>
public static class Program
{
    /// <summary>
    /// DeclaredOnly makes each lookup see only one type's own members, which is why Member climbs
    /// the BaseType chain itself.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    /// <summary>
    /// The last address that show reported, so an opened URL is printed once and again only when a
    /// different one is opened.
    /// </summary>
    static string shownUrl;

    public static int Main(string[] _args)
    {
        PlayerPrefs.UseFile(_args.Length > 0 ? _args[0] : "playerprefs.txt");
        Scene.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are removed, so a blank or all-space line gives no words and is
            // skipped without an echo.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                Console.WriteLine(Command(words, line));
                // wait and drag run their own frames and show only reads the scene, so only the
                // other commands advance one frame here.
                if (words[0] != "show" && words[0] != "wait" && words[0] != "drag")
                {
                    Engine.Frame();
                }
            }
            catch (Exception e)
            {
                // Method.Invoke wraps whatever the called method throws, so the inner exception's
                // message is printed instead.
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
        }
        return 0;
    }

    public static string Command(string[] _words, string _line)
    {
        switch (_words[0])
        {
            case "show":
                return Show();
            case "wait":
                Engine.Run(Number(_words[1]));
                return "ok";
            case "drag":
                // The y pair is used only when both y words are present. For example, "drag 100
                // 500" goes from (100, mid height) to (500, mid height).
                Drag(Number(_words[1]), Number(_words[2]), _words.Length > 4 ? Number(_words[3]) : Screen.height / 2, _words.Length > 4 ? Number(_words[4]) : Screen.height / 2);
                return "ok";
            case "ads":
                // Any word other than "on" turns ads off.
                IronSource.adsAvailable = _words[1] == "on";
                return "ok";
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(_words[1], true));
                return "ok";
            case "pause":
            case "resume":
                // Both verbs broadcast the same message, with true for pause and false for resume.
                Engine.SendMessageToAll("OnApplicationPause", _words[0] == "pause");
                return "ok";
            case "collide":
                Engine.Collide(Resolve(_words[1]), Resolve(_words[2]));
                return "ok";
            case "trigger":
                Engine.Trigger(Resolve(_words[1]), Resolve(_words[2]));
                return "ok";
            case "set":
                // A user's edit: set Component.field(.member...) value, private fields too.
                string[] path = _words[1].Split('.');
                object target = FindComponent(path[0]);
                for (int i = 1; i < path.Length - 1; i++)
                {
                    // Each middle step replaces target with that member's value. For example, "set
                    // A.b.c 5" reads b from the live A and then sets c on it, and a null b stops
                    // with an error.
                    target = Member(target, path[i]).GetValue(target) ?? throw new Exception(path[i] + " is null");
                }
                // The value is the rest of the raw line after the path, so it may contain spaces.
                string value = _line.Substring(_line.IndexOf(_words[1]) + _words[1].Length).Trim();
                Member(target, path[path.Length - 1]).SetValue(target, value);
                return "ok";
        }
        if (!_words[0].Contains('.'))
        {
            throw new Exception("unknown command: " + _words[0]);
        }
        // A button: a public method on the scene's one live component of that type.
        string[] parts = _words[0].Split('.');
        string[] args = _words.Skip(1).ToArray();
        Component component = FindComponent(parts[0]);
        // The first public method with that name whose parameter count fits is used: there must be
        // at least as many arguments as required parameters and no more than the total. Among
        // overloads, the first one that fits wins.
        MethodInfo method = component.GetType().GetMethods().FirstOrDefault(_m => _m.Name == parts[1]
            && args.Length <= _m.GetParameters().Length && args.Length >= _m.GetParameters().Count(_p => !_p.IsOptional))
            ?? throw new Exception("no method " + _words[0] + " taking " + args.Length + " arguments");
        // Parameters past the given arguments take their declared defaults.
        object result = method.Invoke(component, method.GetParameters().Select((_p, _i) => _i < args.Length ? Convert(args[_i], _p.ParameterType) : _p.DefaultValue).ToArray());
        return method.ReturnType == typeof(void) ? "ok" : result == null ? "null" : result.ToString();
    }

    static float Number(string _text)
    {
        return float.Parse(_text, CultureInfo.InvariantCulture);
    }

    static object Convert(string _text, Type _type)
    {
        // Enum names match regardless of case, and the invariant culture makes numbers parse with
        // a dot, so "1.5" works in any locale.
        return _type == typeof(string) ? _text : _type.IsEnum ? Enum.Parse(_type, _text, true) : System.Convert.ChangeType(_text, _type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A field or property, private ones and those of base classes too, to get or set (the value
    /// converted from text).
    /// </summary>
    static (Func<object, object> GetValue, Action<object, string> SetValue) Member(object _target, string _name)
    {
        // At each level a field is checked before a property, and the most derived type that
        // declares the name wins.
        for (Type t = _target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(_name, Members);
            PropertyInfo p = t.GetProperty(_name, Members);
            if (f != null)
            {
                return (f.GetValue, (_o, _v) => f.SetValue(_o, Convert(_v, f.FieldType)));
            }
            if (p != null)
            {
                return (p.GetValue, (_o, _v) => p.SetValue(_o, Convert(_v, p.PropertyType)));
            }
        }
        throw new Exception("no member " + _name + " on " + _target.GetType().Name);
    }

    static Component FindComponent(string _typeName)
    {
        // The type is looked up by its full name in the assembly that holds GameManager.
        Type type = typeof(GameManager).Assembly.GetType(_typeName) ?? throw new Exception("no component type " + _typeName);
        // Subclasses count too, and the first match in Engine.Objects order is returned.
        return Engine.Objects.Where(_go => _go.activeInHierarchy).SelectMany(_go => _go.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType)
            ?? throw new Exception("no live " + _typeName);
    }

    /// <summary>
    /// "player" is the player's cat; a cat in a match by the name shown above it; else an object by
    /// its name (an active one first), a child as name/child.
    /// </summary>
    static GameObject Resolve(string _name)
    {
        if (_name == "player")
        {
            return CatManager.instance.GetMainMenuCat().gameObject;
        }
        // LastIndexOf splits "a/b/c" into "a/b", which is resolved recursively, and the child "c".
        // A name starting with a slash falls through to the plain lookup.
        int slash = _name.LastIndexOf('/');
        if (slash > 0)
        {
            Transform parent = Resolve(_name.Substring(0, slash)).transform;
            // Only direct children are searched, and the first one with the name is returned.
            return Enumerable.Range(0, parent.childCount).Select(_i => parent.GetChild(_i).gameObject).FirstOrDefault(_go => _go.name == _name.Substring(slash + 1))
                ?? throw new Exception("no object " + _name);
        }
        GameObject[] all = Engine.Objects.ToArray();
        // A cat's floating name takes precedence over object names, but only active cats are
        // matched.
        BumperCat cat = all.Where(_go => _go.activeInHierarchy).Select(_go => _go.GetComponent<BumperCat>()).FirstOrDefault(_c => _c != null && _c.floatingText.text == _name);
        // Inactive objects can still be found by name, but an active one is preferred.
        return cat != null ? cat.gameObject : all.Where(_go => _go.name == _name).OrderBy(_go => _go.activeInHierarchy ? 0 : 1).FirstOrDefault()
            ?? throw new Exception("no object " + _name);
    }

    /// <summary>
    /// A finger drawn across the screen (at mid height unless a y pair is given) over 20 frames and
    /// lifted, then a second of frames so the shop snaps.
    /// </summary>
    static void Drag(float _fromX, float _toX, float _fromY, float _toY)
    {
        // This runs 22 frames: i=0 is Began at the start, i=1 to 20 are Moved, and i=21 is Ended
        // with t clamped to 1. For example, a drag from x 100 to 500 gives x=300 at i=10.
        for (int i = 0; i <= 21; i++)
        {
            float t = Math.Min(i, 20) / 20f;
            Input.SetTouch(new Vector2(_fromX + (_toX - _fromX) * t, _fromY + (_toY - _fromY) * t), i == 0 ? TouchPhase.Began : i > 20 ? TouchPhase.Ended : TouchPhase.Moved);
            Engine.Frame();
        }
        Input.ReleaseTouch();
        Engine.Run(1f);
    }

    /// <summary>
    /// The screen as text: open panels, active texts, input fields, toggles, buttons and bars (not
    /// what sits under a disabled canvas), the newly opened address, what each source played since.
    /// </summary>
    static string Show()
    {
        var lines = new System.Collections.Generic.List<string>();
        GameObject[] all = Engine.Objects.ToArray();
        // Objects under a disabled Canvas are skipped, including through any ancestor.
        foreach (GameObject go in all.Where(_go => _go.activeInHierarchy && !Hidden(_go.transform)))
        {
            // && binds tighter than ||, so names ending in "Panel" always count and only
            // "floatingUI" is excluded from the "UI" names.
            if (go.name.EndsWith("Panel") || go.name.EndsWith("UI") && go.name != "floatingUI")
            {
                lines.Add(go.name + " (panel)");
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                // Each component gives at most one entry, and an Image is reported only on objects
                // whose name ends in "Bar".
                string shown = c switch
                {
                    Text t => ": " + t.text,
                    TextMeshProUGUI t => ": " + t.text,
                    InputField f => " (input): " + f.text,
                    Toggle t => " (toggle): " + (t.isOn ? "on" : "off"),
                    Button b => " (button)" + (b.interactable && b.enabled ? "" : ": disabled"),
                    Image i when go.name.EndsWith("Bar") => " (fill): " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture),
                    _ => null,
                };
                if (shown != null)
                {
                    // Newlines are escaped so each entry stays on one output line.
                    lines.Add(go.name + shown.Replace("\n", "\\n"));
                }
            }
        }
        if (!string.IsNullOrEmpty(Application.openedURL) && Application.openedURL != shownUrl)
        {
            lines.Add("opened: " + (shownUrl = Application.openedURL));
        }
        if (IronSource.Agent.rewardedVideosShown + IronSource.Agent.interstitialsShown > 0)
        {
            lines.Add($"ads shown: {IronSource.Agent.rewardedVideosShown} rewarded, {IronSource.Agent.interstitialsShown} interstitial");
        }
        // Sources on inactive objects are included. Each list is cleared after printing, so the
        // next show lists only new plays.
        foreach (AudioSource source in all.SelectMany(_go => _go.GetComponents<AudioSource>()).Where(_s => _s.played.Count > 0))
        {
            lines.Add("played " + source.name + (source.volume == 0 ? " (muted)" : "") + ": " + string.Join(", ", source.played.Select(_c => _c.name)));
            source.played.Clear();
        }
        return string.Join("\n", lines);
    }

    static bool Hidden(Transform _t)
    {
        Canvas canvas = _t.gameObject.GetComponent<Canvas>();
        return canvas != null && !canvas.enabled || _t.parent != null && Hidden(_t.parent);
    }
}
