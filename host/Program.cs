// The host example: loads the scene (TLoader as its root, then MainScene), starts it, then reads
// commands, one a line, from standard input or the file named as the argument, running a frame
// after each. The commands are listed in the README.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

static class Program
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    const int DragFrames = 5;

    static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        MainScene.Build(SceneRunner.Load<TLoader>(typeof(TGUI)));
        SceneRunner.Start();
        string line;
        while (!SceneRunner.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }
        if (!SceneRunner.QuitRequested) Application.Quit();
    }

    static void Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "click":
                // "#n" at the end: the object after n others of that name or path.
                int hash = rest.LastIndexOf(" #");
                int skip = hash > 0 ? int.Parse(rest.Substring(hash + 2)) : 0;
                if (hash > 0) rest = rest.Substring(0, hash);
                GameObject go = SceneRunner.FindActive(rest, skip);
                if (go == null) Console.WriteLine("no active object " + rest);
                else SceneRunner.Send(go, "OnClick");
                break;
            case "drag":
                // Pressed on the object at the first point, moved to the second over a few frames
                // with the button held, and released there, as a finger does.
                Vector3 from = Point(words[words.Length - 2]), to = Point(words[words.Length - 1]);
                string name = string.Join(" ", words, 1, words.Length - 3);
                GameObject pressed = SceneRunner.FindActive(name);
                if (pressed == null)
                {
                    Console.WriteLine("no active object " + name);
                    break;
                }
                SceneRunner.SetPointer(from, true);
                SceneRunner.Send(pressed, "OnPress", true);
                for (int i = 1; i <= DragFrames; i++)
                {
                    SceneRunner.SetPointer(from + (to - from) * ((float)i / DragFrames), true);
                    SceneRunner.Frame();
                }
                SceneRunner.SetPointer(to, false);
                SceneRunner.Send(pressed, "OnPress", false);
                break;
            case "scroll":
                SceneRunner.SetPointer(Input.mousePosition, false, float.Parse(rest));
                break;
            case "set":
                int space = rest.IndexOf(' ');
                Set(rest.Substring(0, space), rest.Substring(space + 1).Trim());
                break;
            case "key":
                SceneRunner.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                break;
            case "wait":
                SceneRunner.Wait(float.Parse(rest));
                return;
            case "screen":
                Screen();
                return;
            case "pause":
                SceneRunner.Broadcast("OnApplicationPause", true);
                break;
            case "resume":
                SceneRunner.Broadcast("OnApplicationPause", false);
                break;
            case "quit":
                Application.Quit();
                return;
            default:
                Call(words[0], words.Skip(1).ToArray());
                break;
        }
        SceneRunner.Frame();
    }

    /// <summary>The first name is a GE field, then fields or properties; returns the owner of the last name.</summary>
    static object Resolve(string path, out string last)
    {
        string[] names = path.Split('.');
        object target = typeof(GE).GetField(names[0]).GetValue(null);
        for (int i = 1; i < names.Length - 1; i++)
            target = Get(target, names[i]);
        last = names[names.Length - 1];
        return target;
    }

    /// <summary>A field or property; "name[i]" is the element i of that array or list.</summary>
    static object Get(object target, string name)
    {
        int bracket = name.IndexOf('[');
        if (bracket > 0)
            return ((System.Collections.IList)Get(target, name.Substring(0, bracket)))[int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2))];
        Type t = target.GetType();
        FieldInfo f = t.GetField(name, Members);
        return f != null ? f.GetValue(target) : t.GetProperty(name, Members).GetValue(target);
    }

    static void Call(string path, string[] args)
    {
        string name;
        object target = Resolve(path, out name);
        MethodInfo method = target.GetType().GetMethods(Members)
            .Where(m => m.Name == name && m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).First();
        ParameterInfo[] ps = method.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = method.Invoke(target, values);
        if (method.ReturnType != typeof(void)) Console.WriteLine("= " + result);
    }

    static void Set(string path, string value)
    {
        string name;
        object target = Resolve(path, out name);
        FieldInfo f = target.GetType().GetField(name, Members);
        if (f != null) f.SetValue(target, Convert(value, f.FieldType));
        else
        {
            PropertyInfo p = target.GetType().GetProperty(name, Members);
            p.SetValue(target, Convert(value, p.PropertyType));
        }
    }

    /// <summary>Numbers, bool, string, enum names, Vector2Int as x,y, objects by name or path.</summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector2Int))
        {
            string[] xy = text.Split(',');
            return new Vector2Int(int.Parse(xy[0]), int.Parse(xy[1]));
        }
        if (type == typeof(GameObject)) return SceneRunner.FindActive(text);
        if (type == typeof(Transform)) return SceneRunner.FindActive(text).transform;
        if (typeof(Component).IsAssignableFrom(type)) return SceneRunner.FindActive(text).GetComponent(type);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A screen point, "x,y" in pixels.</summary>
    static Vector3 Point(string text)
    {
        Vector2Int xy = (Vector2Int)Convert(text, typeof(Vector2Int));
        return new Vector3(xy.x, xy.y);
    }

    /// <summary>
    /// The current page, the open windows and every active label; labels of the pages that are
    /// not current are left out, as those pages hide by tweening their panels away.
    /// </summary>
    static void Screen()
    {
        Console.WriteLine("page: " + GE.GUI.CurPage);
        Transform current = null;
        foreach (FieldInfo f in typeof(TGUI).GetFields())
        {
            Component c = f.GetValue(GE.GUI) as Component;
            if (f.Name.StartsWith("Window") && c.gameObject.activeInHierarchy) Console.WriteLine("window: " + f.Name);
            if (f.Name.TrimStart('m', '_') == "Page" + GE.GUI.CurPage) current = c.transform;
        }
        foreach (GameObject go in SceneRunner.AllObjects)
        {
            UILabel label = go.activeInHierarchy ? go.GetComponents<UILabel>().FirstOrDefault() : null;
            if (label == null || label.text.Length == 0) continue;
            Transform page = go.transform;
            while (page is not null && !(page.GetComponents<TBasePage>().Length > 0 && page.name.TrimStart('m', '_').StartsWith("Page") && page.parent == GE.GUI.transform))
                page = page.parent;
            if (page is null || page == current)
                Console.WriteLine(go.transform.GetPath() + ": " + label.text);
        }
    }
}
