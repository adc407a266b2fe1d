// Stand-in for TrailerHitches' part of the game world: the vehicles and their lamps, the three
// vehicle mods it supports, a trailer that a trailer mod would couple, and the bundle hitch.
using System;
using System.Linq;
using MSCLoader;
using TrailerHitches;
using UnityEngine;
using static StandIn.World;

namespace StandIn
{
    static class HitchesWorld
    {
        /// <summary>A stand-in for another mod that adds a vehicle to the world when it loads.</summary>
        class VehicleModStandIn : Mod
        {
            internal string id;
            internal Action build;
            public override string ID => id;
            public override string Name => id;
            public override string Author => "stand-in";
            public override string Version => "0";
            public override void OnLoad() => build();
        }

        static HitchInfo trailer;

        internal static Mod VehicleMod(string id) => id switch
        {
            "SecondFerndale" => new VehicleModStandIn { id = id, build = () => Van("SECONDFERNDALE(1630kg)", V(80, 0, 0), true) },
            "GAZ24" => new VehicleModStandIn { id = id, build = () => Van("GAZ24(1420kg)", V(90, 0, 0), false) },
            "TangerinePickup" => new VehicleModStandIn { id = id, build = () =>
            {
                Node("TangerinePickup(Clone)", V(100, 0, 0)).With<Rigidbody>();
                Node("TangerinePickup(Clone)/Electricity/Lights/RearLights", active: false);
                Node("TangerinePickup(Clone)/Electricity/Lights/BrakeLights", active: false);
                Node("TangerinePickup(Clone)/Doors/Tailgate").With<HingeJoint>(h => h.limits = new JointLimits { min = -130 });
            } },
            _ => null,
        };

        /// <summary>A vehicle with the lamps of the Ferndale's kind, and its plates if it has them.</summary>
        static void Van(string name, Vector3 position, bool plates)
        {
            var van = Node(name, position).With<Rigidbody>();
            Node(name + "/LOD/Electricity/PowerON/Driving/BeamsLong", active: false);
            Node(name + "/LOD/Electricity/PowerON/Driving/BeamsShort", active: false);
            Node(name + "/LOD/Electricity/PowerON/Brake", active: false);
            if (!plates) return;
            Node(name + "/LOD").Child("RegPlateGen", V(0, 0.5f, 2.6f));
            van.Child("RegPlateGen", V(0, 0.154f, -2.733f));
        }

        internal static void Build()
        {
            foreach (string lamp in new[] { "RearLights/RearLeft", "RearLights/RearRight", "RearAuxLightsLeft/BrakeLeft", "RearAuxLightsRight/BrakeRight" })
                Node("SATSUMA(557kg, 248)/Electricity/PowerON/" + lamp, active: false);
            Van("HAYOSIKO(1500kg, 250)", V(30, 0, 0), false);
            Van("RCO_RUSCKO12(270)", V(40, 0, 0), false);
            Van("FERNDALE(1630kg)", V(50, 0, 0), true);
            Node("JONNEZ ES(Clone)", V(60, 0, 0)).With<Rigidbody>();

            var light = new Material("trailerLight");
            var go = Node("TRAILER", V(70, 0, 0));
            go.Child("trailerRearLight", active: false).With<MeshRenderer>(r => r.material = light);
            go.Child("trailerBrakeLight", active: false).With<MeshRenderer>(r => r.material = light);
            trailer = go.AddComponent<HitchInfo>();
            trailer.useLights = true;
            trailer.trailerRearLight = go.transform.Find("trailerRearLight").gameObject;
            trailer.trailerBrakeLight = go.transform.Find("trailerBrakeLight").gameObject;
            trailer.trailerLight = light;
        }

        /// <summary>Couples the trailer to the vehicle's hitch, or uncouples it, as a trailer mod does.</summary>
        internal static void Couple(GameObject vehicle)
        {
            trailer.trailerDetach?.Invoke();
            if (vehicle is null) return;
            var hitch = vehicle.GetComponentsInChildren<Hitch>().FirstOrDefault() ?? throw new Exception($"{vehicle.name} has no hitch to couple to.");
            hitch.trailer = trailer;
            trailer.hitch = hitch;
            hitch.transform.GetChild(0).GetComponent<BoxCollider>().enabled = false;
            trailer.trailerDetach = () =>
            {
                hitch.trailer = null;
                trailer.hitch = null;
                trailer.trailerDetach = null;
                hitch.transform.GetChild(0).GetComponent<BoxCollider>().enabled = true;
                Console.WriteLine("Trailer uncoupled.");
            };
            Console.WriteLine($"Trailer coupled to {vehicle.name}.");
        }

        internal static void Register() => Bundle("hitch", () =>
            new[] { "SatsumaHitch", "HayosikoHitch", "RusckoHitch", "FerndaleHitch", "JonnezHitch", "GAZHitch", "TangerineHitch" }.Select(name =>
            {
                var hitch = Prefab(name).Mesh("hitch").Box(0.2f);
                hitch.Child("coupler", V(0, 0, -0.1f)).Box(0.1f);
                hitch.Child("lamp", active: false);
                return hitch;
            }));
    }
}
