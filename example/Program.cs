// The start: a console host doing Unity's part for the game's scripts. It registers the two scenes
// (built from Scenes/*.scene.txt in the prefab text format), loads "Loading", steps frames of 1/30 s
// and reads typed commands from standard input or from the file named as the first argument:
//   wait SECONDS            run the game for that many seconds
//   tap PATH [ui]           a tap on a scene object on screen (OnMouseUpAsButton); "ui": over UI
//   click PATH              a tap on a UI button
//   slide PATH VALUE        drag a slider to the value
//   key escape              press and release Escape (Android's back button)
//   drag X1 Y1 X2 Y2 [ui]   one finger from one screen point to another over half a second
//   pinch D1 D2 [ui]        two fingers from D1 to D2 pixels apart, around the screen centre
//   show [PATH]             print the active UI (or the objects under PATH) with texts and sounds
//   quit                    end the program
// Settings (environment): UNITY_PERSISTENT_PATH, UNITY_SCREEN, UNITY_URL_MAP, UNITY_QUIET (see
// stubs/UnityEngine/Core.cs and Net.cs).
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        public const float Frame = 1f / 30f;

        /// <summary>Registers the scenes and loads the first, as the player does on start.</summary>
        public static void Start()
        {
            // The game's assembly is loaded before the scene names its component types.
            Console.WriteLine("Game scripts: " + typeof(PanelLoad).Assembly.GetName().Name);
            foreach (string scene in new[] { "Loading", "GameScene" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Scenes", scene + ".scene.txt");
                SceneManager.Register(scene, () => PrefabReader.Build(File.ReadAllText(file)));
            }
            SceneManager.LoadScene(0);
            Engine.Step(Frame);
        }

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Start();
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                try
                {
                    Console.Write(Run(line));
                }
                catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is ArgumentException)
                {
                    Console.WriteLine("? " + line + ": " + ex.Message);
                }
            }
            if (!Engine.QuitRequested)
            {
                Application.Quit();
            }
            return 0;
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs one typed command and returns what it prints.</summary>
        public static string Run(string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#"))
            {
                return "";
            }
            bool ui = w[w.Length - 1] == "ui";
            switch (w[0])
            {
                case "wait":
                    Engine.Run(F(w[1]), Frame);
                    return "";
                case "tap":
                {
                    GameObject go = Need(w[1]);
                    Vector3 p = Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(go.transform.position);
                    if (p.z <= 0 || p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height)
                    {
                        return "(off screen)\n";
                    }
                    Touch(ui, new Touch { fingerId = 0, position = p, phase = TouchPhase.Ended });
                    go.SendMessage("OnMouseUpAsButton");
                    Release();
                    return "";
                }
                case "click":
                    return Need(w[1]).GetComponent<Button>().Press() ? "" : "(not interactable)\n";
                case "slide":
                    Need(w[1]).GetComponent<Slider>().value = F(w[2]);
                    Engine.Step(Frame);
                    return "";
                case "key":
                    Input.SetKey(KeyCode.Escape, true);
                    Engine.Step(Frame);
                    Input.SetKey(KeyCode.Escape, false);
                    Engine.Step(Frame);
                    return "";
                case "drag":
                {
                    Vector2 a = new Vector2(F(w[1]), F(w[2])), b = new Vector2(F(w[3]), F(w[4]));
                    Touch(ui, new Touch { fingerId = 0, position = a, phase = TouchPhase.Began });
                    for (int i = 1; i <= 15; i++)
                    {
                        Touch(ui, new Touch { fingerId = 0, position = Vector2.Lerp(a, b, i / 15f), phase = TouchPhase.Moved });
                    }
                    Touch(ui, new Touch { fingerId = 0, position = b, phase = TouchPhase.Ended });
                    Release();
                    return "";
                }
                case "pinch":
                {
                    Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
                    for (int i = 0; i <= 15; i++)
                    {
                        float d = Mathf.Lerp(F(w[1]), F(w[2]), i / 15f) / 2;
                        TouchPhase ph = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
                        Touch(ui, new Touch { fingerId = 0, position = c - new Vector2(d, 0), phase = ph },
                            new Touch { fingerId = 1, position = c + new Vector2(d, 0), phase = ph });
                    }
                    Release();
                    return "";
                }
                case "show":
                    return Show(w.Length > 1 ? w[1] : null);
                case "quit":
                    Application.Quit();
                    return "";
            }
            return "? unknown command: " + line + "\n";
        }

        static GameObject Need(string path)
        {
            GameObject go = GameObject.Find(path);
            if (go == null)
            {
                throw new ArgumentException("no active object " + path);
            }
            return go;
        }

        /// <summary>One frame with these touches down.</summary>
        static void Touch(bool overUI, params Touch[] touches)
        {
            foreach (Touch t in touches)
            {
                if (overUI) EventSystem.PointersOverUI.Add(t.fingerId);
            }
            Input.SetTouches(touches);
            Engine.Step(Frame);
        }

        static void Release()
        {
            Input.SetTouches();
            EventSystem.PointersOverUI.Clear();
            Engine.Step(Frame);
        }

        /// <summary>The active objects under the path (default: the UI) with their texts and controls.</summary>
        public static string Show(string path)
        {
            StringBuilder sb = new StringBuilder();
            GameObject root = path == null ? null : Need(path);
            foreach (GameObject go in root == null ? Engine.AllObjects(true) : new[] { root })
            {
                if (root != null || go.GetComponent<Canvas>() != null)
                {
                    ShowTree(go.transform, 0, sb);
                }
            }
            return sb.ToString();
        }

        static void ShowTree(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(t.name);
            Text text = t.GetComponent<Text>();
            if (text != null) sb.Append(" \"").Append(text.text).Append('"');
            Button button = t.GetComponent<Button>();
            if (button != null) sb.Append(button.interactable ? " [button]" : " [button, off]");
            Slider slider = t.GetComponent<Slider>();
            if (slider != null) sb.Append(" [slider ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
            Image image = t.GetComponent<Image>();
            if (image != null && image.fillAmount < 1) sb.Append(" [fill ").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
            AudioSource au = t.GetComponent<AudioSource>();
            if (au != null) sb.Append(" [audio ").Append(au.clip == null ? "-" : au.clip.name).Append(au.isPlaying ? ", playing]" : "]");
            sb.Append('\n');
            foreach (Transform c in t)
            {
                ShowTree(c, depth + 1, sb);
            }
        }
    }
}
