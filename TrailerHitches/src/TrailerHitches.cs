/*
 * Registers the hitch settings, and on load builds a hitch from a bundle prefab under each known
 * vehicle, adding hitches to three other mods' vehicles only when those mods are loaded and their
 * vehicles exist. Each checkbox carries a static callback that shows or hides that vehicle's hitch
 * at runtime through ToggleHitch, which also detaches any coupled trailer. Some vehicles get side
 * changes tied to the same setting: a shifted rear plate or a narrower tailgate swing.
 */
using MSCLoader;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TrailerHitches
{
    public class TrailerHitches : Mod
    {
        #region GLOBAL VARIABLES

        /// <summary>
        /// Loaded at the start of OnLoad and unloaded at its end, so CreateHitch can only run
        /// inside OnLoad.
        /// </summary>
        private AssetBundle assetBundle;

        #endregion GLOBAL VARIABLES

        #region MOD PROPERTIES

        public override string ID => "TrailerHitches";
        public override string Name => "Trailer Hitch System";
        public override string Author => "Sam Modder";
        public override string Version => "1.1";
        /// <summary>
        /// Turns on the mod's assets folder, from which OnLoad loads the hitch bundle.
        /// </summary>
        public override bool UseAssetsFolder => true;

        #endregion MOD PROPERTIES

        #region MOD SETTINGS

        /// <summary>
        /// The built-in vehicle checkboxes are always added; the second header appears only when at
        /// least one of the three listed mod IDs is loaded, and then only with a checkbox for each
        /// mod present.
        /// </summary>
        public override void ModSettings()
        {
            Settings.AddHeader(this, "Toggle Vehicle Hitches");
            Settings.AddCheckBox(this, toggleSatsuma);
            Settings.AddCheckBox(this, toggleHayosiko);
            Settings.AddCheckBox(this, toggleRuscko);
            Settings.AddCheckBox(this, toggleFerndale);
            Settings.AddCheckBox(this, toggleJonnez);

            List<Mod> mods = ModLoader.LoadedMods;
            if (mods.Any(mod => new string[] { "SecondFerndale", "GAZ24", "TangerinePickup" }.Contains(mod.ID)))
            {
                Settings.AddHeader(this, "Toggle Mod Vehicle Hitches");
                if (mods.Any(mod => mod.ID == "SecondFerndale")) Settings.AddCheckBox(this, toggleMODSecondFerndale);
                if (mods.Any(mod => mod.ID == "GAZ24")) Settings.AddCheckBox(this, toggleMODGAZ);
                if (mods.Any(mod => mod.ID == "TangerinePickup")) Settings.AddCheckBox(this, toggleMODTangerine);
            }
        }

        /// <summary>
        /// Static so the static callbacks can read them; each takes an ID, label, default and the
        /// method run when the box changes. All default on except Box8, whose hitch starts hidden.
        /// </summary>
        private static Settings toggleSatsuma = new Settings("Box1", "Toggle Satsuma Hitch.", true, SatsumaToggle);
        private static Settings toggleHayosiko = new Settings("Box2", "Toggle Hayosiko Hitch.", true, HayosikoToggle);
        private static Settings toggleRuscko = new Settings("Box3", "Toggle Ruscko Hitch.", true, RusckoToggle);
        private static Settings toggleFerndale = new Settings("Box4", "Toggle Ferndale Hitch.", true, FerndaleToggle);
        private static Settings toggleJonnez = new Settings("Box8", "Toggle Jonnez Hitch.", false, JonnezToggle);
        private static Settings toggleMODSecondFerndale = new Settings("Box5", "Toggle Second Ferndale Hitch.", true, MODSecondFerndaleToggle);
        private static Settings toggleMODGAZ = new Settings("Box6", "Toggle GAZ-24 Hitch.", true, MODGAZToggle);
        private static Settings toggleMODTangerine = new Settings("Box7", "Toggle Tangerine FZ-120 Pickup Hitch.", true, MODTangerineToggle);

        #endregion MOD SETTINGS

        #region MOD PROPERTIES CONTINUED

        /// <summary>
        /// The bundle is loaded before any CreateHitch and unloaded only after the last one.
        /// Built-in vehicles are looked up with no null check, so each must be in the scene; mod
        /// vehicles are guarded by both a loaded-mod test and a scene lookup.
        /// </summary>
        public override void OnLoad()
        {
            assetBundle = LoadAssets.LoadBundle(this, "hitch");

            // Position is a local offset from the vehicle's origin, with x 0 centring it; each
            // light path is relative to the vehicle and must exist, as Setup dereferences every
            // lookup.
            CreateHitch(
                vehicle: "SATSUMA(557kg, 248)",
                hitchType: "SatsumaHitch",
                position: new Vector3(0f, -0.075f, -1.956f),
                enabled: (bool)toggleSatsuma.GetValue(),
                rearLights: new string[]
                {
                    "Electricity/PowerON/RearLights/RearLeft",
                    "Electricity/PowerON/RearLights/RearRight"
                },
                brakeLights: new string[]
                {
                    "Electricity/PowerON/RearAuxLightsLeft/BrakeLeft",
                    "Electricity/PowerON/RearAuxLightsRight/BrakeRight"
                });

            CreateHitch(
                vehicle: "HAYOSIKO(1500kg, 250)",
                hitchType: "HayosikoHitch",
                position: new Vector3(0f, 0.165f, -2.335f),
                enabled: (bool)toggleHayosiko.GetValue(),
                rearLights: new string[]
                {
                    "LOD/Electricity/PowerON/Driving/BeamsLong",
                    "LOD/Electricity/PowerON/Driving/BeamsShort"
                },
                brakeLights: new string[]
                {
                    "LOD/Electricity/PowerON/Brake"
                });

            CreateHitch(
                vehicle: "RCO_RUSCKO12(270)",
                hitchType: "RusckoHitch",
                position: new Vector3(0f, 0.05f, -2.37f),
                enabled: (bool)toggleRuscko.GetValue(),
                rearLights: new string[]
                {
                    "LOD/Electricity/PowerON/Driving/BeamsLong",
                    "LOD/Electricity/PowerON/Driving/BeamsShort"
                },
                brakeLights: new string[]
                {
                    "LOD/Electricity/PowerON/Brake"
                });

            CreateHitch(
                vehicle: "FERNDALE(1630kg)",
                hitchType: "FerndaleHitch",
                position: new Vector3(0f, 0.1f, -2.83f),
                enabled: (bool)toggleFerndale.GetValue(),
                rearLights: new string[]
                {
                    "LOD/Electricity/PowerON/Driving/BeamsLong",
                    "LOD/Electricity/PowerON/Driving/BeamsShort"
                },
                brakeLights: new string[]
                {
                    "LOD/Electricity/PowerON/Brake"
                });
            // Searches all descendants, inactive ones included, for the first RegPlateGen with
            // negative local z, the rear one, and moves it to x 0.6 when the hitch is on or x 0
            // when off, keeping y and z fixed; First throws if no child matches.
            GameObject.Find("FERNDALE(1630kg)").GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == "RegPlateGen" && t.localPosition.z < 0f).localPosition = new Vector3((bool)toggleFerndale.GetValue() ? 0.6f : 0, 0.154f, -2.733f);

            // With no light paths, both lamp lists hold only the hitch's own child and no vehicle
            // lamp gets a trailer component.
            CreateHitch(
                vehicle: "JONNEZ ES(Clone)",
                hitchType: "JonnezHitch",
                position: new Vector3(0f, 0.25f, -0.76f),
                enabled: (bool)toggleJonnez.GetValue());

            List<Mod> mods = ModLoader.LoadedMods;
            // This first test only skips the block when none of the three mods is present; each
            // vehicle below still needs its own mod loaded and its root object found.
            if (mods.Any(mod => new string[] { "SecondFerndale", "GAZ24", "TangerinePickup" }.Contains(mod.ID)))
            {
                if (mods.Any(mod => mod.ID == "SecondFerndale") && GameObject.Find("SECONDFERNDALE(1630kg)") != null)
                {
                    // Reuses the built-in vehicle's prefab and offset, since CreateHitch resolves
                    // the prefab by name alone.
                    CreateHitch(
                        vehicle: "SECONDFERNDALE(1630kg)",
                        hitchType: "FerndaleHitch",
                        position: new Vector3(0f, 0.1f, -2.83f),
                        enabled: (bool)toggleMODSecondFerndale.GetValue(),
                        rearLights: new string[]
                        {
                            "LOD/Electricity/PowerON/Driving/BeamsLong",
                            "LOD/Electricity/PowerON/Driving/BeamsShort"
                        },
                        brakeLights: new string[]
                        {
                            "LOD/Electricity/PowerON/Brake"
                        });
                    // Same rear-plate shift as the built-in counterpart, driven by this vehicle's
                    // own setting.
                    GameObject.Find("SECONDFERNDALE(1630kg)").GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == "RegPlateGen" && t.localPosition.z < 0f).localPosition = new Vector3((bool)toggleMODSecondFerndale.GetValue() ? 0.6f : 0, 0.154f, -2.733f);
                }
                if (mods.Any(mod => mod.ID == "GAZ24") && GameObject.Find("GAZ24(1420kg)") != null)
                {
                    CreateHitch(
                        vehicle: "GAZ24(1420kg)",
                        hitchType: "GAZHitch",
                        position: new Vector3(0f, 0.2f, -2.83f),
                        enabled: (bool)toggleMODGAZ.GetValue(),
                        rearLights: new string[]
                        {
                            "LOD/Electricity/PowerON/Driving/BeamsLong",
                            "LOD/Electricity/PowerON/Driving/BeamsShort"
                        },
                        brakeLights: new string[]
                        {
                            "LOD/Electricity/PowerON/Brake"
                        });
                }
                if (mods.Any(mod => mod.ID == "TangerinePickup") && GameObject.Find("TangerinePickup(Clone)") != null)
                {
                    // This vehicle's lamps sit under different paths, one group each for rear and
                    // brake.
                    CreateHitch(
                        vehicle: "TangerinePickup(Clone)",
                        hitchType: "TangerineHitch",
                        position: new Vector3(0f, -0.13f, -2.42f),
                        enabled: (bool)toggleMODTangerine.GetValue(),
                        rearLights: new string[]
                        {
                            "Electricity/Lights/RearLights"
                        },
                        brakeLights: new string[]
                        {
                            "Electricity/Lights/BrakeLights"
                        });
                    // Limits the tailgate hinge to open at most 75 degrees in the negative
                    // direction while the hitch is on; JointLimits is a struct, so it is copied,
                    // edited and assigned back. When the setting is off, loading leaves the hinge
                    // untouched.
                    if ((bool)toggleMODTangerine.GetValue() == true)
                    {
                        HingeJoint tailgate = GameObject.Find("TangerinePickup(Clone)").transform.Find("Doors/Tailgate").GetComponent<HingeJoint>();
                        JointLimits tailgateLimits = tailgate.limits;
                        tailgateLimits.min = -75f;
                        tailgate.limits = tailgateLimits;
                    }
                }
            }

            // Passing false frees the bundle but keeps objects already loaded from it, so the
            // hitch clones keep working.
            assetBundle.Unload(false);
        }

        /// <summary>
        /// Loads the prefab named hitchType plus .prefab, e.g. GAZHitch.prefab, clones it, adds a
        /// Hitch, then destroys the loaded prefab while the clone stays. Every field is filled
        /// before Setup because Setup reads them all; a vehicle name that finds nothing leaves
        /// vehicle null and Setup throws.
        /// </summary>
        public void CreateHitch(string vehicle, string hitchType, Vector3 position, bool enabled, string[] rearLights = null, string[] brakeLights = null)
        {
            GameObject prefab = assetBundle.LoadAsset<GameObject>(hitchType + ".prefab");
            Hitch hitch = UnityEngine.Object.Instantiate(prefab).AddComponent<Hitch>();
            UnityEngine.Object.Destroy(prefab);

            hitch.vehicle = GameObject.Find(vehicle);
            hitch.position = position;
            hitch.hitchEnabled = enabled;

            hitch.rearLightPaths = rearLights;
            hitch.brakeLightPaths = brakeLights;

            hitch.Setup();
        }

        #endregion MOD PROPERTIES CONTINUED

        #region CUSTOM METHODS

        /// <summary>
        /// Does nothing when the vehicle is absent, so mod-vehicle callbacks are harmless without
        /// their vehicle. Passing true is needed because a hidden hitch is inactive and would
        /// otherwise not be found; the first match is taken and at least one must exist.
        /// </summary>
        private static void ToggleHitch(string vehicleName, bool enabled)
        {
            GameObject vehicle = GameObject.Find(vehicleName);
            if (vehicle != null)
            {
                GameObject hitch = vehicle.GetComponentsInChildren<Hitch>(true)[0].gameObject;
                hitch.SetActive(enabled);
                // Any coupled trailer is detached on every toggle, on or off; the null-conditional
                // steps make this a no-op with no trailer or no callback.
                hitch.GetComponent<Hitch>().trailer?.trailerDetach?.Invoke();
                hitch.transform.GetChild(0).GetComponent<BoxCollider>().enabled = true;
            }
        }

        /// <summary>
        /// Each callback reads the already updated value of its own setting, logs it to the mod
        /// console and applies it through ToggleHitch.
        /// </summary>
        public static void SatsumaToggle()
        {
            ModConsole.Print("Trailer Hitches: Satsuma Hitch " + ((bool)toggleSatsuma.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("SATSUMA(557kg, 248)", (bool)toggleSatsuma.GetValue());
        }

        public static void HayosikoToggle()
        {
            ModConsole.Print("Trailer Hitches: Hayosiko Hitch " + ((bool)toggleHayosiko.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("HAYOSIKO(1500kg, 250)", (bool)toggleHayosiko.GetValue());
        }

        public static void RusckoToggle()
        {
            ModConsole.Print("Trailer Hitches: Ruscko Hitch " + ((bool)toggleRuscko.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("RCO_RUSCKO12(270)", (bool)toggleRuscko.GetValue());
        }

        public static void JonnezToggle()
        {
            ModConsole.Print("Trailer Hitches: Jonnez Hitch " + ((bool)toggleJonnez.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("JONNEZ ES(Clone)", (bool)toggleJonnez.GetValue());
        }

        public static void FerndaleToggle()
        {
            ModConsole.Print("Trailer Hitches: Ferndale Hitch " + ((bool)toggleFerndale.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("FERNDALE(1630kg)", (bool)toggleFerndale.GetValue());
            // Repeats the load-time plate shift so the plate follows the new setting; guarded
            // because the vehicle may be missing.
            if (GameObject.Find("FERNDALE(1630kg)") != null) GameObject.Find("FERNDALE(1630kg)").GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == "RegPlateGen" && t.localPosition.z < 0f).localPosition = new Vector3((bool)toggleFerndale.GetValue() ? 0.6f : 0, 0.154f, -2.733f);
        }

        public static void MODSecondFerndaleToggle()
        {
            ModConsole.Print("Trailer Hitches: Second Ferndale Hitch " + ((bool)toggleMODSecondFerndale.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("SECONDFERNDALE(1630kg)", (bool)toggleMODSecondFerndale.GetValue());
            // Same plate shift for the second vehicle, again only when it exists.
            if (GameObject.Find("SECONDFERNDALE(1630kg)") != null) GameObject.Find("SECONDFERNDALE(1630kg)").GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == "RegPlateGen" && t.localPosition.z < 0f).localPosition = new Vector3((bool)toggleMODSecondFerndale.GetValue() ? 0.6f : 0, 0.154f, -2.733f);
        }

        public static void MODGAZToggle()
        {
            ModConsole.Print("Trailer Hitches: GAZ-24 Hitch " + ((bool)toggleMODGAZ.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("GAZ24(1420kg)", (bool)toggleMODGAZ.GetValue());
        }

        public static void MODTangerineToggle()
        {
            ModConsole.Print("Trailer Hitches: Tangerine FZ-120 Pickup Hitch " + ((bool)toggleMODTangerine.GetValue() ? "ENABLED." : "DISABLED."));
            ToggleHitch("TangerinePickup(Clone)", (bool)toggleMODTangerine.GetValue());
            if (GameObject.Find("TangerinePickup(Clone)") != null)
            {
                HingeJoint tailgate = GameObject.Find("TangerinePickup(Clone)").transform.Find("Doors/Tailgate").GetComponent<HingeJoint>();
                JointLimits tailgateLimits = tailgate.limits;
                // Sets the tailgate's opening limit to -75 degrees with the hitch on and -130 with
                // it off, by the same copy, edit and assign step as in OnLoad.
                tailgateLimits.min = (bool)toggleMODTangerine.GetValue() ? -75f : -130f;
                tailgate.limits = tailgateLimits;
            }
        }

        #endregion CUSTOM METHODS
    }
}
