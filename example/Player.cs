// The player's commands, one a line: scene, tap, drag, wait, key, pause, resume, show. Between
// commands the frames run on for a while, so what a command starts has played out before the next.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player
{
    const float SettleSeconds = 2;

    public void Run(string line)
    {
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "scene": SceneManager.LoadSceneAsync(words[1]); break;
            case "tap": Tap(words[1]); break;
            case "drag": Drag(words.Skip(1).Select(w => w.Split(',').Select(int.Parse).ToArray()).ToArray()); break;
            case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); return;
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
            case "pause": Engine.Pause(true); break;
            case "resume": Engine.Pause(false); break;
            case "show": Console.Write(Show()); return;
            default: Console.WriteLine("unknown command: " + line); return;
        }
        Wait(SettleSeconds);
    }

    public void Wait(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end && !Engine.QuitRequested;) Engine.RunFrame();
    }

    /// <summary>Clicks the active button of that name.</summary>
    public void Tap(string name)
    {
        var button = Engine.Objects.Where(go => go.name == name && go.activeInHierarchy).Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null) Console.WriteLine("no active button " + name);
        else button.onClick.Invoke();
    }

    /// <summary>Presses on the first tile (column, row; 0,0 bottom left), moves over each next one, a frame each, and releases.</summary>
    public void Drag(int[][] tiles)
    {
        var manager = UnityEngine.Object.FindObjectOfType<DotBoardManager>();
        foreach (var tile in tiles)
        {
            var dot = manager == null ? null : manager.FindDot(tile[0], tile[1]);
            if (dot == null) Console.WriteLine("no tile at " + tile[0] + "," + tile[1]);
            else Input.mousePosition = Camera.main.WorldToScreenPoint(dot.transform.position);
            Input.mouseButtonHeld = true;
            Engine.RunFrame();
        }
        Input.mouseButtonHeld = false;
        Input.mouseButtonReleased = true;
        Engine.RunFrame();
        Input.mouseButtonReleased = false;
    }

    public void Key(KeyCode key)
    {
        Input.keyPressed = key;
        Engine.RunFrame();
        Input.keyPressed = KeyCode.None;
    }

    /// <summary>The screen: the board rows (top first, hidden rows above the line, . for an empty cell), the goal
    /// words (_ for a hidden letter), the hint count and the text of every active Text.</summary>
    public string Show()
    {
        var screen = new StringBuilder();
        var manager = UnityEngine.Object.FindObjectOfType<DotBoardManager>();
        if (manager != null)
        {
            var model = UnityEngine.Object.FindObjectOfType<DotBoardModel>();
            var rows = model.ToString().Replace('0', '.').Split('\n');
            for (int y = 0; y < rows.Length - 1; y++)
                screen.AppendLine((y == rows.Length - 1 - manager.BoardWidth ? new string('-', manager.BoardWidth) + "\n" : string.Empty) + rows[y]);
            foreach (var goal in manager.wordContainers.Where(g => g.gameObject.activeSelf))
            {
                screen.Append("word: ");
                foreach (var slot in goal.letterContainers.Where(s => s.activeSelf))
                {
                    var letter = slot.GetComponentsInChildren<SpriteRenderer>().First(r => r.name == "Letter").sprite;
                    screen.Append(letter == null ? '_' : letter.name[0]);
                }
                screen.AppendLine();
            }
        }
        if (GameModel.Instance != null) screen.AppendLine("hints: " + GameModel.Instance.Hints);
        foreach (var go in Engine.Objects.Where(go => go.activeInHierarchy))
            foreach (var text in go.GetComponents<Text>())
                screen.AppendLine(go.name + ": " + text.text.Replace("\n", " / ").TrimEnd(' ', '/'));
        return screen.ToString();
    }
}
