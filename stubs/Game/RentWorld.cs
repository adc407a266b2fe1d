// Stand-in for RentApartment's part of the game world: the player's home (YARD), the row house in
// Perajarvi, the jobs, the sun, the bills and the other things the mod looks up or moves.
using HutongGames.PlayMaker;
using UnityEngine;
using static StandIn.World;

namespace StandIn
{
    static class RentWorld
    {
        internal static void Build()
        {
            Node("PLAYER/Pivot/AnimPivot/Camera/FPSCamera/FPSCamera/Smoking").Fsm(("CigaretteBurn", false));
            Node("PLAYER/Pivot/AnimPivot/Camera/FPSCamera/FPSCamera/SleepEyes", active: false);

            Node("YARD", V(0, 0, 0));
            var living = Node("YARD/Building/LIVINGROOM", V(-10, 0, 8));
            var cords = Node("YARD/Building/LIVINGROOM/Telephone/Cord/ModemCords");
            cords.Child("ModemCordOut").With<MeshFilter>(f => f.mesh = Asset<Mesh>("ModemCordOut"));
            cords.Child("ModemCordIn").With<MeshFilter>(f => f.mesh = Asset<Mesh>("ModemCordIn"));
            Node("YARD/Building/LIVINGROOM/LOD_livingroom/MAP", V(-12, 1.5f, 8));
            Node("YARD/Building/LIVINGROOM/LOD_livingroom/SAVEGAME", V(-11, 0.8f, 6));
            Node("YARD/Building/LIVINGROOM/TV/Switch", V(-8, 1, 6)).With<SphereCollider>(c => c.radius = 0.2f).Fsm(("Open", false), ("Screen", null))
                .State("Off", f => f.GetFsmBool("Open").Value = false, "ELEC_CUTOFF")
                .State("On", f => f.GetFsmBool("Open").Value = true, "GLOBALEVENT");
            Node("YARD/Building/Dynamics/Fines", V(-9, 1, 10));
            Node("YARD/Building/Dynamics/SuomiClock", V(-12, 2, 10));
            Node("YARD/Building/Dynamics/HouseElectricity/ElectricAppliances/TV_Programs", V(-8, 1, 6)).Child("NightProgram", active: false);
            Node("YARD/Building/BEDROOM1/COMPUTER", V(-14, 0.8f, 3));
            foreach (string poster in new[] { "Poster1", "Poster2", "Poster3" }) Node("YARD/Building/BEDROOM1/LOD_bedroom1/" + poster, V(-15, 1.6f, 4));
            Node("YARD/Building/BEDROOM1/LOD_bedroom1/Sleep", V(-15, 0.5f, 2))
                .Child("SleepTrigger").With<SphereCollider>(c => c.isTrigger = true).Child("PlayerPivot");
            Node("YARD/Building/BEDROOM2/LOD_bedroom2/SCALE", V(-5, 0, 3));
            Node("YARD/Building/KITCHEN/OvenStove/Simulation").Fsm(("FireHazardTolerance", 1f), ("kWhModifier", 1f));
            foreach (string room in new[] { "Kitchen", "Livingroom", "Bedroom1", "Bedroom2" }) Node($"YARD/Building/HOUSEFIRE/{room}/1", active: false);
            var mailbox = Node("YARD/PlayerMailBox", V(3, 0.5f, 0));
            mailbox.Child("LetterProcyon", active: false);
            mailbox.Child("Hatch").Fsm(("Open", false));
            mailbox.Child("mailbox_bottom_player");
            Node("YARD/MurdererSpawn", V(-6, 0, 12));

            var apartments = Node("PERAJARVI/TerraceHouse/Apartments", V(-1284, 0, 1080));
            Node("PERAJARVI/TerraceHouse/Apartments/LOD2/DoorsApartment2/DoorFront", V(-1282.5f, 1, 1083)).Child("door_old");
            Node("PERAJARVI/TerraceHouse/Apartments/LOD2/DoorsApartment2/DoorRear", V(-1286, 1, 1077)).Child("door_old");
            var wc = Node("PERAJARVI/TerraceHouse/Apartments/LOD2/LOD/WC", V(-1270, 1, 1090));
            wc.Child("Shower");
            wc.Child("Toilet");
            Node("PERAJARVI/TerraceHouse/Apartments/LOD2/LOD/KITCHEN/KitchenWaterTap", V(-1272, 1, 1090));
            Node("PERAJARVI/TerraceHouse/Apartments/LOD2/LOD/DoorWhite", V(-1274, 1, 1090));
            apartments.Child("GlassGeneric");
            apartments.Child("rowhouse_glass2", active: false).Mesh("rowhouse_glass");

            Node("JOBS/Suski/SuskiStages/Sleep1", V(200, 0, 200));
            var light = Node("JOBS/HouseDrunkNew/LOD1/LIGHT", V(300, 2.7f, 300));
            light.Child("switch_drunkhouse").Fsm(("Switch", false));
            light.Child("light_bulb").Child("glass").Mesh("Glass");
            light.Child("LightJokke");
            Node("JOBS/HouseDrunkNew/BeerCampNew/BeerCamp/KiljuBuyer/CanTrigger", V(310, 0, 300)).Fsm().State("Idle", null).State("Stop", null, "STOP");

            Node("MAP/SUN/Pivot/SUN").Fsm(("Night", false));
            Node("KILJUGUY", V(320, 0, 300)).Child("KiljuMurderer", active: false);
            Node("SOCCER/LOD/football(Clone)", V(-1330, 0, 1080)).With<Rigidbody>();
            Node("RALLY/RallyTV/TVsound", V(500, 0, 500));
            for (int i = 0; i < 3; i++) Node("RALLY/RallyCars").Child("RallyCar" + i, V(i * 10, 0, 0));
            Node("Systems/ElectricityBills").Fsm(("Bill", 0f), ("NextCutoff", 1000f), ("kWh", 0f), ("Price", 0f), ("Fine", 0f), ("Due", 0f), ("TotalCost", 0f))
                .State("Update", null, "GLOBALEVENT");
            Node("Systems/PhoneBills").Fsm(("Bill", 0f), ("Calls", 0f), ("NextCutoff", 2000f), ("Price", 0f), ("Fine", 0f), ("Due", 0f),
                ("Minutes", 0f), ("Rate", 0f), ("Paid", 0f), ("Modem", 0f), ("TotalCost", 0f)).State("Update", null, "GLOBALEVENT");
            Node("ITEMS/parts magazine(itemx)", V(-11, 0.8f, 10));
            Node("ITEMS/sofa(itemx)", V(-12, 0.4f, 6)).Child("Seat").Child("PlayerPivot");
        }
    }
}
