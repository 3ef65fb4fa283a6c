// Stand-in of the engine's player: what the engine does with the start scene (paths, main camera, Starter with its
// splash prefab, frames at the target frame rate, the log), with taps typed on standard input as the touch input
// and the texts that come into view (dialogs, the splash) printed as the screen.
// Usage: Player [--data DIR] [--local DIR] [--fast] [--frames N] [--until-main]
//   --data: the app data (default: src/StreamingAssets above the program); --local: the writable folder
//   (default: ./.player-data); --fast: 1 ms a frame instead of real time; --frames N: stop after N frames;
//   --until-main: stop once the Lua main script has run. A line typed on standard input taps the active object
//   of that name (e.g. Btn_Confirm).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Framework;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    // The splash prefab, with the nodes SplashLoadingView looks up, in the engine's plain asset form.
    private const string SplashPrefab =
        "asset Splash.prefab prefab\n" +
        "  Img_Progress Image\n" +
        "  Txt_Progress Text\n" +
        "  Txt_Version Text\n" +
        "  startdh_1 UnityArmatureComponent\n";

    public static int Main(string[] args)
    {
        string data = null;
        string local = Path.GetFullPath(".player-data");
        bool fast = false, untilMain = false;
        int maxFrames = int.MaxValue;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = Path.GetFullPath(args[++i]); break;
                case "--local": local = Path.GetFullPath(args[++i]); break;
                case "--fast": fast = true; break;
                case "--frames": maxFrames = int.Parse(args[++i]); break;
                case "--until-main": untilMain = true; break;
                default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
            }
        }

        Directory.CreateDirectory(local);
        Application.streamingAssetsPath = data ?? FindAppData();
        Application.persistentDataPath = local;
        Console.WriteLine("Player: app data " + Application.streamingAssetsPath + ", local data " + local);

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;

        var splash = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(SplashPrefab)).LoadAsset<GameObject>("Splash.prefab");
        var starter = new GameObject("Starter").AddComponent<Starter>();
        starter.splash = splash;

        var taps = new ConcurrentQueue<string>();
        var input = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                taps.Enqueue(line.Trim());
            }
        });
        input.IsBackground = true;
        input.Start();

        var shown = new HashSet<Text>();
        var clock = Stopwatch.StartNew();
        double due = 0;
        for (int frame = 0; frame < maxFrames && !Application.quitRequested; frame++)
        {
            string name;
            while (taps.TryDequeue(out name))
            {
                if (name.Length > 0)
                {
                    GameObject go = EngineHost.FindActive(name);
                    Console.WriteLine(go != null && EngineHost.Tap(go) ? "Player: tapped " + name : "Player: nothing to tap named " + name);
                }
            }

            EngineHost.Frame();
            shown = ShowTexts(shown);
            if (untilMain && LuaMainRan())
            {
                break;
            }

            if (fast)
            {
                // 1 ms a frame, so that downloads on background threads can finish
                Thread.Sleep(1);
            }
            else
            {
                due += 1.0 / Application.targetFrameRate;
                int wait = (int)((due - clock.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        Console.WriteLine("Player: stopped after " + Time.frameCount + " frames");
        return 0;
    }

    // Prints each text that came into view with its object's path, once: a text stays shown until it leaves
    // the view or is emptied, so later changes (the progress percentage) are not printed again.
    private static HashSet<Text> ShowTexts(HashSet<Text> shown)
    {
        var visible = new HashSet<Text>();
        foreach (GameObject go in EngineHost.ActiveObjects())
        {
            Text text = go.GetComponent<Text>();
            if (text == null || !text.enabled || string.IsNullOrEmpty(text.text))
            {
                continue;
            }
            visible.Add(text);
            if (!shown.Contains(text))
            {
                string path = go.name;
                for (Transform t = go.transform.parent; t != null; t = t.parent)
                {
                    path = t.name + "/" + path;
                }
                Console.WriteLine("Player: shows " + path + ": " + text.text);
            }
        }
        return visible;
    }

    // StartMain requires main.lua and calls its Main in one go, so a defined global Main means Main has run.
    private static bool LuaMainRan()
    {
        LuaState lua = LuaManager.instance != null ? LuaManager.instance.luaState : null;
        LuaFunction main = lua != null ? lua.GetFunction("Main") : null;
        if (main == null)
        {
            return false;
        }
        main.Dispose();
        return true;
    }

    // src/StreamingAssets, looked for upwards from the program's folder.
    private static string FindAppData()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string path = Path.Combine(dir.FullName, "src", "StreamingAssets");
            if (Directory.Exists(path))
            {
                return path;
            }
        }
        throw new DirectoryNotFoundException("src/StreamingAssets not found; give it with --data");
    }
}
