/*
 * Defines the save record and the mod entry point that wires the apartment into the game. In the
 * menu it loads the asset bundle and builds the placeholder copies. On game load it creates a
 * HouseController with an ApartmentController, fills it from the save, hands it the prefabs and
 * materials, unloads the bundle and drops the placeholders. The second pass lets the controller
 * apply its saved state unless the house has burnt. OnSave gathers the controller's and the
 * landlord's state into one SaveData.
 */
using System;
using System.Xml.Serialization;
using MSCLoader;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using rand = UnityEngine.Random;

namespace RentApartment
{
    /// <summary>
    /// Written whole by OnSave and read by this mod's LoadSave and by Landlord.LoadSave. The field
    /// initializers are the values a freshly constructed record carries.
    /// </summary>
    public class SaveData //all data types must be public
    {
        // Light switches
        public bool switch0,
                    switch1,
                    switch2,
                    switch3,
                    switch4, 
                    switch5;

        // Player
        public bool hasKeys;

        // Landlord
        public int billsDayCount, 
                   lastUpdateDay = 10;
        public bool billsPaid,
                    lateBills,
                    changedLock,
                    kickedOut,
                    wait;
        public int waitDays;

        // Move box
        public bool objectsInApartment;
        /// <summary>
        /// Box pose held by a freshly constructed record.
        /// </summary>
        public Vector3 boxPos = new Vector3(-7.87f, -0.29f, 14.28f);
        public Vector3 boxRot = new Vector3(0, 101f, 0);
        public bool stuffInBox;

        // Fixes if house burnt down
        public float dontTouch;
    }

    public class RentApartment : Mod
    {
        public override string ID => "PridevelRentApartment"; //Your mod ID (unique)
        public override string Name => "Rent Apartment"; //You mods name
        public override string Author => "pridevel"; //Your Username
        public override string Version => "1.0.4"; //Version

        // Set this to true if you will be load custom assets from Assets folder.
        // This will create subfolder in Assets folder for your mod.
        public override bool UseAssetsFolder => true;

        /// <summary>
        /// LoadInMenu makes OnMenuLoad run, and that is where the asset bundle that OnLoad uses
        /// gets loaded.
        /// </summary>
        public override bool LoadInMenu => true;
        public override bool SecondPass => true;

        public override void OnNewGame()
        {
            // Removes this mod's save when a new game starts.
            SaveUtility.Remove();
        }

        AssetBundle ab;
        public GameObject Placeholders;
        PlaceholderObjects pho;
        public GameObject houseController;
        ApartmentController ac;
        Landlord ll;
        Transform house;
        GameObject player;

        public override void OnMenuLoad() //Called once, when the menu is loaded.
        {
            Placeholders = new GameObject("Placeholders");
            Placeholders.AddComponent<PlaceholderObjects>();
            pho = Placeholders.GetComponent<PlaceholderObjects>();

            // The bundle stays open in ab until OnLoad unloads it.
            ab = LoadAssets.LoadBundle(this, "pridevelapartmentmod.unity3d");
            pho.table = ab.LoadAsset( "tableHall.prefab") as GameObject;
            pho.kitchen = ab.LoadAsset("kitchen.prefab") as GameObject;
            pho.bedroom = ab.LoadAsset("bedRoom.prefab") as GameObject;
            pho.bedroom2 = ab.LoadAsset("bedRoom2.prefab") as GameObject;
            pho.livingroom = ab.LoadAsset("livingRoom.prefab") as GameObject;
            // This must follow the assignments above, because beforeLoad instantiates these
            // fields.
            pho.beforeLoad();
        }

        public override void OnLoad() //Called once, when mod is loading after game is fully loaded
        {
            player = GameObject.Find("PLAYER");
            houseController = new GameObject("HouseController");
            house = GameObject.Find("PERAJARVI").transform.Find("TerraceHouse/Apartments");

            houseController.AddComponent<ApartmentController>();
            ac = houseController.GetComponent<ApartmentController>();

            // LoadSave writes into ac, so it must run after the controller is added; it allocates
            // lightSwitchesState itself.
            LoadSave();

            ac.house = house;
            ac.landlord = ab.LoadAsset("npcLandlord.prefab") as GameObject;
            ac.aptCollider = ab.LoadAsset("aptCollider.prefab") as GameObject;
            ac.houseCollider = ab.LoadAsset("houseCollider.prefab") as GameObject;
            ac.moveBox = ab.LoadAsset("Cardboard Box.prefab") as GameObject;
            ac.wcModel = ab.LoadAsset("bathroom.prefab") as GameObject;
            ac.table = ab.LoadAsset("tableHall.prefab") as GameObject;
            ac.bedroom = ab.LoadAsset("bedroom.prefab") as GameObject;
            ac.bedroom2 = ab.LoadAsset("bedroom2.prefab") as GameObject;
            ac.kitchen = ab.LoadAsset("kitchen.prefab") as GameObject;
            ac.livingRoom = ab.LoadAsset("livingRoom.prefab") as GameObject;
            ac.aptModemCordOut = ab.LoadAsset("modemCableOut.prefab") as GameObject;
            ac.aptModemCordIn = ab.LoadAsset("modemCableIn.prefab") as GameObject;
            ac.glassMaterial = ab.LoadAsset("Glass.mat") as Material;
            ac.lightOnMaterial = ab.LoadAsset("lightsOn.mat") as Material;
            ac.newFrontDoor = new GameObject[2];
            ac.newFrontDoor[0] = ab.LoadAsset("door.prefab") as GameObject;
            ac.newFrontDoor[1] = ab.LoadAsset("door2.prefab") as GameObject;
            // Unload(false) frees the bundle but keeps the assets already loaded, which the
            // references above still point to. No LoadAsset call can follow.
            ab.Unload(false);
            // Destroys the menu placeholders along with their copies.
            pho.afterLoad();
        }

        public override void SecondPassOnLoad()
        {
            if(ac.houseBurnt == false) //if house is burnt the appartment shouldn't exist and it doesn't need the load
            {
                ac.LoadSave();
            }
        }

        public override void ModSettings()
        {
            Settings.AddText(this, "Click to Reset the Box to it's original position");
            Settings.AddText(this, "(Doesn't work in Main Menu)");
            Settings.AddButton(this, new Settings("ResetBox", "Reset Box", () => ResetBox()));
        }

        public void ResetBox()
        {
            // ac is assigned only in OnLoad, so before a game has loaded it is null and only a
            // message is printed.
            if(ac != null)
            {
                ac.ResetBox();
                ModConsole.Print(Name + ": Box position reset to closet in parent's bedroom.");
            }
            else
            {
                ModConsole.Print(Name + ": Can't reset the box position here.");
            }
        }

        public override void OnSave()
        {
            // OnSaveFixes runs before any state is read, so the snapshot includes its changes.
            ac.OnSaveFixes();
            ll = ac.landlord.GetComponent<Landlord>();
            // Each switch value is the Switch bool of that light switch's PlayMaker FSM, so
            // lightSwitches must hold at least six entries. The landlord's extraPrice is stored in
            // dontTouch.
            SaveUtility.Save( new SaveData()
            { switch0 = ac.lightSwitches[0].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("Switch").Value,
              switch1 = ac.lightSwitches[1].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("Switch").Value,
              switch2 = ac.lightSwitches[2].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("Switch").Value,
              switch3 = ac.lightSwitches[3].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("Switch").Value,
              switch4 = ac.lightSwitches[4].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("Switch").Value,
              switch5 = ac.lightSwitches[5].GetComponent<PlayMakerFSM>().Fsm.GetFsmBool("Switch").Value,
              hasKeys = ac.keys,
              objectsInApartment = ac.objectsInApartment,
              boxPos = ac.moveBox.transform.position,
              boxRot = ac.moveBox.transform.eulerAngles,
              stuffInBox = ac.moveBox.GetComponent<Movebox>().hasStuff, 
                    lastUpdateDay = ll.lastUpdateDay,
                    billsDayCount = ll.billsDayCount,
                    billsPaid = ll.billsPaid,
                    lateBills = ll.lateBills,
                    changedLock = ll.changedLock,
                    kickedOut = ll.kickedOut,
                    wait = ll.wait,
                    waitDays = ll.waitDays,
              dontTouch = ll.extraPrice
            });
        }

        void LoadSave()
        {
            // Allocated with six slots to match switch0 to switch5, before any index is written.
            ac.lightSwitchesState = new bool[6];
            SaveData data = SaveUtility.Load<SaveData>();

            ac.keys = data.hasKeys;
            ac.lightSwitchesState[0] = data.switch0;
            ac.lightSwitchesState[1] = data.switch1;
            ac.lightSwitchesState[2] = data.switch2;
            ac.lightSwitchesState[3] = data.switch3;
            ac.lightSwitchesState[4] = data.switch4;
            ac.lightSwitchesState[5] = data.switch5;
            ac.objectsInApartment = data.objectsInApartment;
            ac.boxPos = data.boxPos;
            ac.boxRot = data.boxRot;
            ac.stuffInBoxStart = data.stuffInBox;
        }
    }
}
