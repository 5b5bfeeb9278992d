using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of the start: loads StartScene on the engine stand-in, runs the frame loop and reads
/// one command a line (run, call, tap, key, background, watched, screen).
/// </summary>
public static class Host
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "savedata"));
        int lines = 0;
        string line;
        while (Console.IsInputRedirected && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            lines++;
            Console.WriteLine("> " + line);
            try { Console.Write(Exec(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e); }
        }
        if (lines == 0)
        {
            Engine.Run(2);
            Console.Write(Exec("screen"));
        }
    }

    /// <summary>Starts the app on a fresh engine with its save data in dataPath.</summary>
    public static void Start(string dataPath)
    {
        Directory.CreateDirectory(dataPath);
        Engine.Reset(dataPath);
        Scenes.Register();
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Exec(string command)
    {
        var words = command.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "run":
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return "";
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(rest));
                return "";
            case "tap":
                var go = Find(rest);
                foreach (var t in go.GetComponents<EventTrigger>()) t.OnPointerDown(new PointerEventData());
                foreach (var t in go.GetComponents<EventTrigger>()) t.OnPointerClick(new PointerEventData());
                Engine.Frame();
                return "";
            case "background":
                Engine.Broadcast("OnApplicationPause", true);
                Engine.Broadcast("OnApplicationPause", false);
                Engine.Frame();
                return "";
            case "watched":
                Engine.SendMessage(Find(rest), "WatchCallBack");
                Engine.Frame();
                return "";
            case "call":
                return Call(rest.Split(' '));
            case "screen":
                return Screen();
        }
        throw new ArgumentException("unknown command: " + command);
    }

    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("no active object " + name);

    /// <summary>What a button wired to Type.method does: the method of that component on an active object.</summary>
    static string Call(string[] words)
    {
        if (words[0] == "ShopLayer.buySuccess") return "refused: only the store's callback calls ShopLayer.buySuccess\n";
        var name = words[0].Split('.');
        var component = Engine.Objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == name[0])
            ?? throw new ArgumentException("no active " + name[0]);
        var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == name[1] && m.GetParameters().Length == words.Length - 1)
            ?? throw new ArgumentException("no method " + words[0]);
        var args = method.GetParameters().Select((p, i) => Arg(p.ParameterType, words[i + 1])).ToArray();
        try { method.Invoke(component, args); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        Engine.Frame();
        return "";
    }

    /// <summary>An object of the scene by name, active first, else hidden, as a button's argument may be.</summary>
    static GameObject Named(string name) => GameObject.Find(name) ?? Engine.All.FirstOrDefault(o => o.name == name)
        ?? throw new ArgumentException("no object " + name);

    static object Arg(Type type, string word)
    {
        if (type == typeof(GameObject)) return Named(word);
        if (typeof(Component).IsAssignableFrom(type)) return Named(word).GetComponent(type);
        if (type == typeof(Sprite)) return new Sprite { name = word };
        return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The name and text of each active Text, each active Slider's value and each OnGUI label.</summary>
    public static string Screen()
    {
        var s = new System.Text.StringBuilder();
        foreach (var o in Engine.Objects.ToList())
        {
            var text = o.GetComponent<Text>();
            if (text != null && text.enabled) s.AppendLine(o.name + ": " + text.text);
            var slider = o.GetComponent<Slider>();
            if (slider != null) s.AppendLine(o.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        }
        foreach (var label in Engine.Labels) s.AppendLine("label: " + label);
        return s.ToString();
    }
}
