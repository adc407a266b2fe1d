// Stand-in for the mod loader (MSCLoader) and for cInput, the game's input manager: what the
// mods call, plainly; the stand-in game fills the loaded mods, the bundles and the pressed buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MSCLoader
{
    public abstract class Mod
    {
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public virtual bool UseAssetsFolder => false;
        public virtual bool LoadInMenu => false;
        public virtual bool SecondPass => false;

        public virtual void OnMenuLoad() { }
        public virtual void OnNewGame() { }
        public virtual void OnLoad() { }
        public virtual void SecondPassOnLoad() { }
        public virtual void ModSettings() { }
        public virtual void OnSave() { }
    }

    public static class ModLoader
    {
        public static List<Mod> LoadedMods { get; } = new List<Mod>();

        /// <summary>Whether this copy of the game was bought: the stand-in can't tell, so it answers no.</summary>
        public static bool CheckSteam() => false;
    }

    public static class ModConsole
    {
        public static void Print(string text) => Console.WriteLine(text);
        public static void Error(string text) => Console.WriteLine("Error: " + text);
    }

    public class Settings
    {
        /// <summary>Each mod's settings in the order they were added: a header or text has no Settings.</summary>
        internal static readonly Dictionary<Mod, List<(string text, Settings setting)>> byMod = new Dictionary<Mod, List<(string, Settings)>>();

        public string ID, Name;
        public object Value;
        internal Action DoAction;

        public Settings(string id, string name, Action doAction) { ID = id; Name = name; DoAction = doAction; }
        public Settings(string id, string name, bool value, Action doAction) : this(id, name, doAction) => Value = value;

        public object GetValue() => Value;

        static void Add(Mod mod, string text, Settings setting)
        {
            if (!byMod.TryGetValue(mod, out var list)) byMod[mod] = list = new List<(string, Settings)>();
            list.Add((text, setting));
        }

        public static void AddHeader(Mod mod, string headerText) => Add(mod, "== " + headerText + " ==", null);
        public static void AddText(Mod mod, string text) => Add(mod, text, null);
        public static void AddButton(Mod mod, Settings setting) => Add(mod, null, setting);
        public static void AddCheckBox(Mod mod, Settings setting) => Add(mod, null, setting);
    }

    public static class LoadAssets
    {
        /// <summary>The bundles the game provides, by file name; each load builds a fresh one.</summary>
        internal static readonly Dictionary<string, Func<AssetBundle>> bundles = new Dictionary<string, Func<AssetBundle>>();

        public static AssetBundle LoadBundle(Mod mod, string bundleName)
        {
            if (!mod.UseAssetsFolder) throw new Exception($"{mod.ID}: UseAssetsFolder is false, there is no assets folder.");
            if (!bundles.TryGetValue(bundleName, out var make)) throw new Exception($"{mod.ID}: no bundle {bundleName} in the assets folder.");
            return make();
        }
    }
}

public static class cInput
{
    public static bool GetButtonDown(string description) => Input.buttons.Contains(description);
}
