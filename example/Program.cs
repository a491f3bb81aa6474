// The host: plays the engine's part for the game's scripts. Builds the scenes (World), runs the engine loop on
// simulated time and feeds it input read from standard input, one command a line:
//   wait <seconds>                      run the game for that long
//   hold <Action> <seconds> [value]     hold a Rewired action (button, or axis at value, default 1) that long, then release
//   pointer <x> <y>                     pointer at screen fractions (Fire_X/Fire_Y and the Rewired mouse)
//   touch <s> <x> <y> <dx> <dy> [...]   hold one or two touches that long, at pixels (x, y), each moving (dx, dy) a frame
//   click <name>                        click a named UI button (see World.buttons; Stage<N>: N-th stage-select entry), then one frame
//   texts                               print the UI texts shown
//   # ...                               a comment
// After each command one state line is printed; Debug.Log lines print as they happen.
// Settings: --data <folder> (saves), --assets <folder> (streaming assets), --debug; or the environment variables
// GAME_PERSISTENT_DATA_PATH, GAME_STREAMING_ASSETS_PATH, GAME_DEBUG_BUILD=1.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    static readonly string[] axes = { "Horizontal", "Vertical", "Zoom", "Fire_X", "Fire_Y" };

    public static void Main(string[] args)
    {
        if (Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH") == null)
            Engine.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) Engine.persistentDataPath = args[++i];
            else if (args[i] == "--assets" && i + 1 < args.Length) Engine.streamingAssetsPath = args[++i];
            else if (args[i] == "--debug") Engine.isDebugBuild = true;
        }

        World.Start();
        Engine.Frame();     // the first frame: the scene's Start calls, before any input
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("bad command: " + line); }
            Console.WriteLine(State());
        }
    }

    static void Execute(string[] w)
    {
        Player input = ReInput.players.GetPlayer(0);
        switch (w[0])
        {
            case "wait":
                Engine.Run(Number(w[1]));
                break;
            case "hold":
                bool axis = axes.Contains(w[1]);
                if (axis) input.SetAxis(w[1], w.Length > 3 ? Number(w[3]) : 1f);
                else input.SetButton(w[1], true);
                Engine.Run(Number(w[2]));
                if (axis) input.SetAxis(w[1], 0f);
                else input.SetButton(w[1], false);
                break;
            case "pointer":
                float x = Number(w[1]), y = Number(w[2]);
                input.SetAxis("Fire_X", x);
                input.SetAxis("Fire_Y", y);
                ReInput.controllers.Mouse.screenPosition = new Vector2(x * Screen.width, y * Screen.height);
                break;
            case "touch":
                Input.touches = new Touch[(w.Length - 2) / 4];
                for (int i = 0; i < Input.touches.Length; i++)
                    Input.touches[i] = new Touch { position = new Vector2(Number(w[4 * i + 2]), Number(w[4 * i + 3])), deltaPosition = new Vector2(Number(w[4 * i + 4]), Number(w[4 * i + 5])) };
                for (float end = Time.unscaledTime + Number(w[1]) - 1e-4f; !Engine.quit && Time.unscaledTime < end;)
                {
                    Engine.Frame();
                    for (int i = 0; i < Input.touches.Length; i++) Input.touches[i].position += Input.touches[i].deltaPosition;
                }
                Input.touches = new Touch[0];
                break;
            case "click":
                if (!World.Click(w[1])) Console.WriteLine("cannot click " + w[1] + ": not shown");
                Engine.Frame();     // Unity's UI takes one click a frame
                break;
            case "texts":
                Console.WriteLine("texts: " + string.Join(" ", World.VisibleTexts().Select(t => Quote(t))));
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    // [<scene>] pos=(x, y) hp=a/b lives=n collectables=c/t msg="<message shown>", and while the map is shown map=(x, y) size=s
    static string State()
    {
        Vector3 p = PlayerMovement.me != null ? PlayerMovement.me.transform.position : Vector3.zero;
        PlayerResources r = PlayerResources.me;
        LevelController level = LevelController.me;
        Camera map = MapCameraHandler.me != null ? MapCameraHandler.me.myCamera : null;
        return string.Format(CultureInfo.InvariantCulture, "[{0}] pos=({1:0.00}, {2:0.00}) hp={3:0.#}/{4:0.#} lives={5:0} collectables={6}/{7} msg={8}",
            SceneManager.GetActiveScene().name, p.x, p.y, r.GetValue(ResourceType.HP), r.GetMaxValue(ResourceType.HP), r.GetValue(ResourceType.Lives),
            level != null ? level.nCollectablesCollected : 0, level != null ? level.nCollectablesTotal : 0, Quote(Message()))
            + (map != null && map.enabled ? string.Format(CultureInfo.InvariantCulture, " map=({0:0.00}, {1:0.00}) size={2:0.00}", map.transform.position.x, map.transform.position.y, map.orthographicSize) : "");
    }

    // the message box, else the big centred text and the floating texts shown
    static string Message()
    {
        UI_Messages box = UI_Messages.me;
        if (box != null && box.messageBox.activeInHierarchy) return box.titleText.text + ": " + box.messageText.text;
        UI_LifeLost lifeLost = UI_LifeLost.me;
        if (lifeLost == null) return "";
        var shown = lifeLost.GetComponentsInChildren<SpawnedUIItem>().Where(i => i.myText != null).Select(i => i.myText.text).ToList();
        if (lifeLost.text.gameObject.activeInHierarchy) shown.Insert(0, lifeLost.text.text);
        return string.Join(" | ", shown);
    }

    static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
