// The example program: does Unity's part on the stand-in (scenes, frames, keys, clicks), one typed command a line.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

const float Step = 0.02f;
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Start();
Engine.Frame(Step);
Show();

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2, StringSplitOptions.TrimEntries);
    var arg = words.Length > 1 ? words[1] : "";
    var frames = 1;
    var scene = Engine.scene;
    switch (words[0])
    {
        case "click" when GameObject.Find(arg)?.GetComponent<Button>() is Button button:
            button.onClick.Invoke();
            break;
        case "press" when Enum.TryParse(arg, out KeyCode key):
            Input.Press(key);
            break;
        case "wait" when float.TryParse(arg, out var seconds):
            frames = (int)Math.Round(seconds / Step);
            break;
        case "money" when int.TryParse(arg, out var coins) && GameObject.Find("Player") is GameObject player:
            player.GetComponent<PlayerController>().AddMoneyAndSave(coins);
            break;
        default:
            Console.WriteLine("Unknown command or button: " + line);
            continue;
    }
    for (int i = 0; i < frames; i++)
    {
        Engine.Frame(Step);
    }
    // A scene loaded by this command shows after its first frame.
    if (Engine.scene != scene)
    {
        Engine.Frame(Step);
    }
    Show();
}

// What the screen would show: labels with their text, buttons, and every other object with its position.
static void Show()
{
    Console.WriteLine("== " + Engine.scene);
    foreach (var o in Engine.Active)
    {
        var p = o.transform.position;
        Console.WriteLine(o.GetComponent<Text>() is Text label ? $"{o.name}: {label.text}"
            : o.GetComponent<Button>() ? $"[{o.name}]" : $"{o.name} ({p.x:0.0}, {p.y:0.0})");
    }
}
