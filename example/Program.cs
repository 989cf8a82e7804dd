// Does the Unity player's part: loads the scene, runs the frame loop in game time and hands typed clicks and keys to the scripts.
// Commands, one a line: click X Y | key W|A|S|D | wait SECONDS | show
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

Scene.Build();
Engine.Frame();
// Reading stops at the end of input, or once a script calls Application.Quit.
for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        // An empty line leaves no words[0]. That IndexOutOfRangeException, like a missing
        // argument, reaches the catch below.
        switch (words[0])
        {
            case "click": Engine.Click(new Vector3(Number(words[1]), Number(words[2]), 0)); break;
            // A key name that matches no KeyCode makes First throw InvalidOperationException, so
            // it is reported like a bad number.
            case "key": Engine.Press(Enum.GetValues<KeyCode>().First(key => key.ToString() == words[1].ToUpperInvariant())); break;
            case "wait": Engine.Run(Number(words[1])); break;
            case "show": Show(); break;
            default: throw new FormatException();
        }
    }
    catch (Exception error) when (error is FormatException or IndexOutOfRangeException or InvalidOperationException)
    {
        Console.WriteLine("Cannot read: " + line + " (try click X Y, key W|A|S|D, wait SECONDS or show)");
    }
}

// InvariantCulture makes "2.5" read the same under any machine locale.
static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

static void Show()
{
    foreach (GameObject obj in Engine.objects.Where(obj => obj.activeInHierarchy))
    {
        Vector3 at = obj.transform.position;
        string text = obj.GetComponent<TMP_Text>()?.text;
        string sprite = obj.GetComponent<SpriteRenderer>()?.sprite?.name;
        Animator anim = obj.GetComponent<Animator>();
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.##}, {2:0.##})", obj.name, at.x, at.y)
            + (text == null ? "" : " text \"" + text + "\"")
            + (sprite == null ? "" : " sprite \"" + sprite + "\"")
            + (anim == null ? "" : " triggers: " + string.Join(", ", anim.triggers)));
    }
}
