// The start: it plays the engine's part. It builds the scene, runs the frame loop (1/30 s a frame)
// and feeds the player's commands from standard input, one a line; the end of input quits.
using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        StartGame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Run(line)) return;
        }
        Run("quit");
    }

    /// <summary>Loads the game's scene and runs its first frame, as the engine does when the app opens.</summary>
    public static void StartGame()
    {
        Engine.sceneBuilder = HuntScene.Build;
        Engine.sceneName = HuntScene.Name;
        HuntScene.Build(HuntScene.Name);
        Engine.Frame();
    }

    /// <summary>Runs one command; false once the game has quit.</summary>
    public static bool Run(string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        switch (a[0])
        {
            case "wait":
                for (int i = (int)Math.Round(Number(a[1]) / Engine.FrameTime); i > 0; i--) Engine.Frame();
                break;
            case "down":
            case "move":
            case "up":
                Mouse(Number(a[1]), Number(a[2]), a[0]);
                break;
            case "tap":
                Mouse(Number(a[1]), Number(a[2]), "down");
                Mouse(Number(a[1]), Number(a[2]), "up");
                break;
            case "drag":
                Mouse(Number(a[1]), Number(a[2]), "down");
                for (int i = 1; i <= 10; i++)
                {
                    Mouse(Number(a[1]) + (Number(a[3]) - Number(a[1])) * i / 10, Number(a[2]) + (Number(a[4]) - Number(a[2])) * i / 10, "move");
                }
                Mouse(Number(a[3]), Number(a[4]), "up");
                break;
            case "key":
                Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                Engine.Frame();
                break;
            case "call":
                Call(a);
                break;
            case "show":
                Show(a.Length > 1 ? Find(a[1]) : null);
                break;
            case "pause":
                Engine.Broadcast("OnApplicationPause", true);
                break;
            case "quit":
                Engine.Broadcast("OnApplicationQuit");
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    /// <summary>One frame with the mouse at (x, y): pressed (down), held (move) or released (up).</summary>
    static void Mouse(float x, float y, string what)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.down = what == "down";
        Input.up = what == "up";
        Input.held = what != "up";
        Engine.Frame();
    }

    /// <summary>What a button or an event wired in the scene does: a method of the object's scripts, or SetActive.</summary>
    static void Call(string[] a)
    {
        GameObject target = Find(a[1]);
        if (target == null)
        {
            Console.WriteLine("no object " + a[1]);
            return;
        }
        object value = null;
        if (a.Length > 3)
        {
            if (int.TryParse(a[3], out int i)) value = i;
            else if (float.TryParse(a[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) value = f;
            else if (bool.TryParse(a[3], out bool b)) value = b;
            else value = a[3];
        }
        if (a[2] == "SetActive")
        {
            target.SetActive((bool)value);
            return;
        }
        if (!target.Call(a[2], value)) Console.WriteLine("no " + a[2] + " on " + a[1]);
    }

    /// <summary>The object at a path whose first name is a root of the scene.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject root = Engine.roots.Find(r => r.name == parts[0]);
        if (root == null || parts.Length == 1) return root;
        Transform found = root.transform.Find(parts[1]);
        return found == null ? null : found.gameObject;
    }

    /// <summary>The stand-in for the screen: the active objects with their texts, fills, colours and positions.</summary>
    static void Show(GameObject from)
    {
        if (from != null) Print(from.transform, "");
        else foreach (GameObject root in Engine.roots.ToArray()) Print(root.transform, "");
    }

    static void Print(Transform t, string indent)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var line = new StringBuilder(indent + t.name);
        if (!(t is RectTransform)) line.Append(" at " + t.position);
        foreach (Component c in t.gameObject.components)
        {
            if (c is Text text) line.Append(" \"" + text.text + "\"");
            if (c is TextMeshProUGUI ugui) line.Append(" \"" + ugui.text + "\" " + ugui.color);
            if (c is TextMeshPro tmp) line.Append(" \"" + tmp.text + "\"");
            if (c is Image image) line.Append(" fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + " " + image.color);
            if (c is SpriteRenderer sprite) line.Append(" " + sprite.color);
            if (c is MeshRenderer mesh && mesh.material != null) line.Append(" " + mesh.material.name);
            if (c is Renderer r && r.block.colors.TryGetValue("_Color", out Color tint)) line.Append(" tinted " + tint);
            if (c is Toggle toggle) line.Append(toggle.isOn ? " on" : " off");
            if (c is EnergyBar bar) line.Append(" value " + bar.ValueF.ToString("0.00", CultureInfo.InvariantCulture));
        }
        Console.WriteLine(line);
        foreach (Transform child in t.children.ToArray()) Print(child, indent + "  ");
    }
}
