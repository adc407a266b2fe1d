// The stand-in game: it loads the four mods as the mod loader does, builds the game world that they
// look up, and takes the player's input as typed commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HutongGames.PlayMaker;
using MSCLoader;
using UnityEngine;

namespace StandIn
{
    public class Game
    {
        readonly List<Mod> mods = new List<Mod>();
        /// <summary>The game's own save: the day, the player's money and the house fires that burn.</summary>
        static string GameSave => Path.Combine(Application.persistentDataPath, "game.txt");
        static readonly string[] Kept = { "GlobalDay", "PlayerMoney" };
        bool playing;

        /// <summary>Starts as the loader does: the save folder, the mods and their settings, then the menu.</summary>
        public Game(params string[] vehicleMods)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Application.persistentDataPath = Environment.GetEnvironmentVariable("SAVE_DIR") ?? "save";
            Directory.CreateDirectory(Application.persistentDataPath);
            Scene.Reset();
            FsmVariables.GlobalVariables = new FsmVariables();
            ModLoader.LoadedMods.Clear();
            Settings.byMod.Clear();
            LoadAssets.bundles.Clear();
            World.Globals();
            DatsunWorld.Register();
            MokiaWorld.Register();
            RentBundle.Register();
            HitchesWorld.Register();
            // The vehicle mods come first, so their vehicles stand in the world before TrailerHitches loads.
            foreach (string id in vehicleMods)
                if (HitchesWorld.VehicleMod(id) is Mod vehicle) mods.Add(vehicle);
                else Console.WriteLine($"No such vehicle mod: {id}");
            mods.AddRange(new Mod[] { new DatsunBranding.DatsunBranding(), new MokiaTownsman.MokiaTownsman(), new RentApartment.RentApartment(), new TrailerHitches.TrailerHitches() });
            ModLoader.LoadedMods.AddRange(mods);
            foreach (var mod in mods) Call(mod, mod.ModSettings);
            foreach (var mod in mods.Where(m => m.LoadInMenu)) Call(mod, mod.OnMenuLoad);
            Scene.Frame();
        }

        static void Call(Mod mod, Action action)
        {
            try { action(); }
            catch (Exception e) { ModConsole.Error($"{mod.ID}: {e}"); }
        }

        void Load(bool newGame)
        {
            if (playing) { Console.WriteLine("Already in the game."); return; }
            if (newGame) foreach (var mod in mods) Call(mod, mod.OnNewGame);
            Scene.LoadScene();
            World.Build();
            if (!newGame && File.Exists(GameSave))
                foreach (var w in File.ReadAllLines(GameSave).Select(line => line.Split(' ')))
                    if (w[0] == "HOUSEFIRE") Find($"YARD/Building/HOUSEFIRE/{w[1]}/1").SetActive(true);
                    else Set(FsmVariables.GlobalVariables.Find(w[0]), w[1]);
            LoadMods();
        }

        /// <summary>The loader's part of loading the game, once the world is built.</summary>
        void LoadMods()
        {
            playing = true;
            foreach (var mod in mods) Call(mod, mod.OnLoad);
            Scene.Frame();
            foreach (var mod in mods.Where(m => m.SecondPass)) Call(mod, mod.SecondPassOnLoad);
        }

        /// <summary>Runs one command; false at quit.</summary>
        public bool Run(string line)
        {
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            if (words.Length == 0) return true;
            try { return Do(words[0], words.Skip(1).ToArray()); }
            catch (Exception e) { Console.WriteLine(e.Message); return true; }
        }

        bool Do(string command, string[] a)
        {
            switch (command)
            {
                case "quit": return false;
                case "play": Load(false); break;
                case "newgame": Load(true); break;
                case "setting": Setting(a); break;
                case "save":
                    foreach (var mod in mods) Call(mod, mod.OnSave);
                    var fires = Find("YARD/Building/HOUSEFIRE").transform.children.Where(room => room.Find("1").gameObject.activeSelf);
                    File.WriteAllLines(GameSave, Kept.Select(v => $"{v} {FsmVariables.GlobalVariables.Find(v).Boxed}").Concat(fires.Select(room => "HOUSEFIRE " + room.name)));
                    break;
                case "goto":
                    World.Player.transform.position = new Vector3(float.Parse(a[0]), float.Parse(a[1]), float.Parse(a[2]));
                    Scene.Frame();
                    break;
                case "look":
                    var eye = Camera.main.transform;
                    eye.rotation = Quaternion.LookRotation(Find(a[0]).transform.position - eye.position);
                    Scene.Frame();
                    break;
                case "click": Input.click = true; Scene.Frame(); break;
                case "press": Input.buttons.Add(a[0]); Scene.Frame(); break;
                case "scroll": Input.scroll = float.Parse(a[0]); Scene.Frame(); break;
                case "wait": for (int i = (int)Math.Round(float.Parse(a[0]) / Time.deltaTime); i > 0; i--) Scene.Frame(); break;
                case "set": Find(a[0]).SetActive(a[1] == "on"); break;
                case "parent": Find(a[0]).transform.SetParent(a[1] == "none" ? null : Find(a[1]).transform); break;
                case "var": Variable(FsmVariables.GlobalVariables, a[0], a.Skip(1)); break;
                case "fsm": Variable(Find(a[0]).GetComponent<PlayMakerFSM>().FsmVariables, a[1], a.Skip(2)); break;
                case "event": Find(a[0]).GetComponent<PlayMakerFSM>().SendEvent(a[1]); break;
                case "show": Show(Find(a[0])); break;
                case "couple": HitchesWorld.Couple(a[0] == "none" ? null : Find(a[0])); break;
                default: Console.WriteLine($"Unknown command: {command}"); break;
            }
            return true;
        }

        /// <summary>As GameObject.Find, but inactive objects are found too, and NAME[N] picks among siblings.</summary>
        public static GameObject Find(string path) => Scene.Find(path, true) ?? throw new Exception($"No such object: {path}");

        void Setting(string[] a)
        {
            var mod = mods.FirstOrDefault(m => m.ID == a[0]) ?? throw new Exception($"No such mod: {a[0]}");
            Settings.byMod.TryGetValue(mod, out var list);
            if (a.Length == 1)
            {
                if (list is null) Console.WriteLine($"{mod.ID} has no settings.");
                else foreach (var (text, s) in list)
                        Console.WriteLine(s is null ? text : s.Value is bool on ? $"[{s.ID}] {s.Name} {(on ? "on" : "off")}" : $"[{s.ID}] {s.Name} (button)");
                return;
            }
            var setting = list?.Select(e => e.setting).FirstOrDefault(s => s?.ID == a[1]) ?? throw new Exception($"{mod.ID} has no setting {a[1]}");
            if (a.Length > 2) setting.Value = a[2] == "on";
            setting.DoAction?.Invoke();
        }

        static void Variable(FsmVariables variables, string name, IEnumerable<string> value)
        {
            var v = variables.Find(name) ?? throw new Exception($"No such variable: {name}");
            string text = string.Join(" ", value);
            if (text != "") Set(v, text);
            Console.WriteLine($"{name} = {Text(v.Boxed)}");
        }

        static void Set(NamedVariable v, string text) =>
            v.Boxed = v is FsmString ? text : v is FsmGameObject ? Find(text) : Convert.ChangeType(text, v.Boxed.GetType());

        static string Text(object o) => o is float f ? f.ToString("0.###") : o is UnityEngine.Object u ? (u == null ? "none" : u.name) : o?.ToString() ?? "none";

        static void Show(GameObject go)
        {
            var t = go.transform;
            Console.WriteLine($"{go.name}: {(go.activeSelf ? "active" : "inactive")}, position {t.position}, angles {t.eulerAngles}, local {t.localPosition}");
            if (t.childCount > 0) Console.WriteLine("  children: " + string.Join(", ", t.children.Select(c => c.name)));
            foreach (var c in go.components.Skip(1))
            {
                string state = c switch
                {
                    MeshFilter f => "mesh " + Text(f.mesh),
                    Renderer r => $"enabled {r.enabled}, materials " + string.Join(", ", r.shared.Select(m => m.name + string.Concat(m.properties.Select(p => $" {p.Key} {Text(p.Value)}")))),
                    Collider col => $"enabled {col.enabled}",
                    HingeJoint h => "limits.min " + Text(h.limits.min),
                    PlayMakerFSM fsm => $"enabled {fsm.enabled}, state {fsm.Fsm.active?.Name ?? "none"}",
                    Behaviour b => $"enabled {b.enabled}",
                    _ => "",
                };
                if (c.GetType().Assembly != typeof(Scene).Assembly)
                    state += string.Concat(c.GetType().GetFields().Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string)).Select(f => $", {f.Name} {Text(f.GetValue(c))}"));
                Console.WriteLine($"  {c.GetType().Name}: {state}");
            }
        }
    }
}
