/*
 * Builds a furnished apartment inside an existing row house by cloning prefabs and scene objects
 * from YARD, PERAJARVI and JOBS, then moves a set of belongings and house-bound systems between
 * YARD and the apartment. Awake finds the scene objects and records each movable item's original
 * parent, local position and rotation. Start creates the landlord and, unless YARD shows an active
 * fire, builds the rooms, lights and doors and then turns owner features on or off according to
 * keys. Every frame, Update uses the player's distance to decide where the mailbox, TV programs,
 * triggers and bill state belong, whether the apartment's renderers are shown, and which raycast
 * interactions apply. Prompts are written through PlayMaker global variables.
 */
using System.Collections.Generic;
using UnityEngine;
using MSCLoader;


namespace RentApartment
{
    /// <summary>
    /// Holds the state that links the apartment to YARD. house, keys, boxPos, boxRot, the prefab
    /// fields and newFrontDoor (with at least two entries) must be assigned before Start, because
    /// Awake does not set them.
    /// </summary>
    class ApartmentController : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake and used each frame to cast the interaction ray from the mouse position.
        /// </summary>
        private Camera mainCamera;

        public Transform player;
        public Transform house;
        public GameObject playerHouse;
        public Transform playerLivingroom;
        public GameObject perajarvi;
        public GameObject jobs;

        public GameObject aptCollider;
        public GameObject houseCollider;
        public GameObject landlord;
        Landlord landlordComponent;
        public GameObject moveBox;

        /// <summary>
        /// When true, Update moves the dynamic objects to the apartment and allows the door, box
        /// and key interactions. When false, Update sends those objects back home.
        /// </summary>
        public bool keys;
        /// <summary>
        /// Set by CheckHouseBurnt. When true, Awake skips recording belongings and Start builds
        /// nothing except the landlord.
        /// </summary>
        public bool houseBurnt;
        public GameObject savePoint;

        public Transform[] doorParents;
        public GameObject[] newFrontDoor;
        public GameObject[] whiteDoors;

        GameObject poster1;
        GameObject poster2;
        GameObject poster3;
        GameObject map;
        GameObject fines;
        GameObject phone;
        GameObject computer;
        public GameObject bed;
        GameObject mailBox;
        GameObject wc;
        public GameObject wcModel;
        public GameObject bedroom;
        public GameObject bedroom2;

        Mesh originalModemCordOut;
        Mesh originalModemCordIn;
        public GameObject aptModemCordOut;
        public GameObject aptModemCordIn;
        MeshFilter cordOut;
        MeshFilter cordIn;

        public GameObject kitchen;
        GameObject tap;
        public GameObject table;
        GameObject stove;
        PlayMakerFSM homeTv;
        GameObject tv;
        GameObject tvPrograms;
        GameObject nightProgram;
        GameObject rallySound;

        public GameObject livingRoom;
        GameObject hallwayLight;
        GameObject room1Light;
        GameObject room2Light;
        GameObject livingRoomLight;
        GameObject kitchenLight;
        GameObject bathroomLight;
        public GameObject[] lightSwitches;
        /// <summary>
        /// Read by LoadSave using the same index order that InitializeLights gives lightSwitches:
        /// hallway, room1, living room, bathroom, kitchen, room2. It needs at least six entries.
        /// </summary>
        public bool[] lightSwitchesState;
        Transform glass;
        public Material glassMaterial;
        public Material lightOnMaterial;

        /// <summary>
        /// These three lists are parallel and are indexed by the order in which FirstInitialize is
        /// called: phone 0, map 1, fines 2, computer 3, mailBox 4, tvPrograms 5, rallySound 6,
        /// murderTrigger 7, suskiTrigger 8, poster1 9, poster2 10, poster3 11, clock 12, scale 13,
        /// partsMagazine 14.
        /// </summary>
        public List<Transform> originalObjectParent = new List<Transform>();
        public List<Vector3> originalObjectLocation = new List<Vector3>();
        public List<Vector3> originalObjectRotation = new List<Vector3>();
        /// <summary>
        /// True while the belongings (indices 0–3 and 9–14) sit in the apartment. The box handling
        /// in Update and RemoveOwnershipFunctions depends on it.
        /// </summary>
        public bool objectsInApartment;
        /// <summary>
        /// True while the mailbox, TV programs, rally sound, bill state and triggers (indices 4–8)
        /// are in the apartment. It stops Update from repeating a move on every frame.
        /// </summary>
        public bool dynamicObjectsInApartment;

        PlayMakerFSM elecBills;
        PlayMakerFSM phoneBills;
        /// <summary>
        /// Copies of the first 7 float variables of the electricity bill FSM and the first 11 of
        /// the phone bill FSM, taken when the dynamic objects move to the apartment.
        /// </summary>
        float[] elecOriginalValues;
        float[] phoneOriginalValues;

        public Vector3 boxPos;
        public Vector3 boxRot;
        /// <summary>
        /// When true, LoadSave hides the belongings and boxes them after loading.
        /// </summary>
        public bool stuffInBoxStart;

        HutongGames.PlayMaker.Fsm sunFSM;

        GameObject murderTrigger;
        public GameObject kiljuGuy;

        PlayMakerFSM cigarFSM;
        GameObject dummyMailbox;
        GameObject suskiTrigger;

        GameObject LetterProcyon;
        /// <summary>
        /// Remembers whether LetterProcyon was active before the mailbox moved, so the move home
        /// can restore that state.
        /// </summary>
        bool letterOriginalState;

        /// <summary>
        /// True while ToggleLOD has hidden the apartment's renderers. ToggleLOD stores the opposite
        /// of the value it applies.
        /// </summary>
        bool LOD;

        Transform ball;
        /// <summary>
        /// True while the football is held kinematic near the row house. It keeps Update from
        /// snapping the ball again on every frame.
        /// </summary>
        bool stuckBall;

        GameObject clock;
        GameObject scale;
        GameObject partsMagazine;

        void Awake()
        {
            // Every path looked up here must exist in the scene. Transform.Find returns null for a
            // missing path, so the following .transform, .GetComponent or .Find call would throw.
            player = GameObject.Find("PLAYER").transform;
            mainCamera = Camera.main;
            playerHouse = GameObject.Find("YARD");
            playerLivingroom = playerHouse.transform.Find("Building/LIVINGROOM");
            perajarvi = GameObject.Find("PERAJARVI");
            jobs = GameObject.Find("JOBS");
            sunFSM = GameObject.Find("MAP").transform.Find("SUN/Pivot/SUN").GetComponent<PlayMakerFSM>().Fsm;

            // The fire check has to run before FindTeleportableObjects, because a burnt house
            // leaves phone, mailBox and the other belongings unassigned, and the Initialize
            // methods in Start would then fail.
            CheckHouseBurnt();
            if (!houseBurnt)
            {
                FindTeleportableObjects();
            }

            // Six slots, filled by InitializeLights in a fixed room order. LoadSave loops over
            // this array, so lightSwitchesState must be at least as long.
            lightSwitches = new GameObject[6];
            // These sizes set how many FSM float variables TeleportDynamicObjectsApt copies: 7 for
            // electricity and 11 for phone.
            elecOriginalValues = new float[7];
            phoneOriginalValues = new float[11];

            kiljuGuy = GameObject.Find("KILJUGUY");

            cigarFSM = player.Find("Pivot/AnimPivot/Camera/FPSCamera/FPSCamera/Smoking").GetComponent<PlayMakerFSM>();

            ball = GameObject.Find("SOCCER").transform.Find("LOD/football(Clone)");
        }

        public void Start()
        {
            // The landlord is created even when the house is burnt, and it receives a
            // back-reference so it can call into this controller.
            landlord = PrefabInstantiate(landlord, new Vector3(-1281.47f, -0.2f, 1082.11f), Vector3.zero);
            landlordComponent = landlord.GetComponent<Landlord>();
            landlordComponent.ac = this;

            // The order matters: InitializeStructure creates moveBox and dummyMailbox, and
            // InitializeHall reads the phone cords found in Awake. InitializeLights fills the
            // switch array that LoadSave later reads.
            if (!houseBurnt)
            {
                InitializeStructure();
                InitializeHall();
                InitializeBedroom();
                InitializeSecondBedroom();
                InitializeLivingroom();
                InitializeKitchen();
                InitializeBathroom();
                InitializeLights();

                if (keys)
                {
                    InitializeOwnershipFunctions();
                }
                else if (!keys)
                {
                    RemoveOwnershipFunctions();
                }
            }
        }

        /// <summary>
        /// Restores each of the six light switches from lightSwitchesState. It sets the FSM Switch
        /// bool, picks the lit or unlit bulb material, and sends FINISHED so the FSM acts on the
        /// new value. After that it applies the saved placement of the belongings.
        /// </summary>
        public void LoadSave()
        {
            for (int i = 0; i < lightSwitches.Length;i++)
            {
                PlayMakerFSM lightSwitch = lightSwitches[i].GetComponent<PlayMakerFSM>();
                lightSwitch.FsmVariables.GetFsmBool("Switch").Value = lightSwitchesState[i];
                MeshRenderer meshRenderer = lightSwitches[i].transform.parent.Find("light_bulb/glass").GetComponent<MeshRenderer>();
                if (!lightSwitchesState[i])
                {
                    meshRenderer.material = glassMaterial;
                }
                else
                {
                    meshRenderer.material = lightOnMaterial;
                }
                lightSwitch.SendEvent("FINISHED");

                if (objectsInApartment)
                {
                    TeleportObjectsApt();
                }

                if (stuffInBoxStart)
                {
                    BoxPersonalObjects();
                }
            }

        }

        /// <summary>
        /// Treats the house as burnt if any of the four room fire objects named "1" under HOUSEFIRE
        /// is active. For example, an active Kitchen/1 alone is enough to set houseBurnt to true.
        /// </summary>
        public void CheckHouseBurnt()
        {
            Transform fire = playerHouse.transform.Find("Building/HOUSEFIRE");
            if (fire.Find("Kitchen/1").gameObject.activeSelf || fire.Find("Livingroom/1").gameObject.activeSelf || fire.Find("Bedroom1/1").gameObject.activeSelf || fire.Find("Bedroom2/1").gameObject.activeSelf)
            {
                houseBurnt = true;
            }
            else
            {
                houseBurnt = false;
            }
        
    }

        /// <summary>
        /// The call order here fixes each object's index in the original-transform lists. Any
        /// insertion or reordering shifts every index that TeleportObjectHome and the
        /// TeleportObjectApt calls rely on.
        /// </summary>
        void FindTeleportableObjects()
        {
            phone = FirstInitialize(playerLivingroom, "Telephone");
            map = FirstInitialize(playerLivingroom, "LOD_livingroom/MAP");
            fines = FirstInitialize(playerHouse.transform, "Building/Dynamics/Fines");
            computer = FirstInitialize(playerHouse.transform, "Building/BEDROOM1/COMPUTER");
            mailBox = FirstInitialize(playerHouse.transform, "PlayerMailBox");
            // LetterProcyon is located but not recorded, because it stays a child of the mailbox
            // and moves with it.
            LetterProcyon = mailBox.transform.Find("LetterProcyon").gameObject;
            tvPrograms = FirstInitialize(playerHouse.transform, "Building/Dynamics/HouseElectricity/ElectricAppliances/TV_Programs");
            nightProgram = tvPrograms.transform.Find("NightProgram").gameObject;
            rallySound = FirstInitialize(GameObject.Find("RALLY").transform, "RallyTV/TVsound");

            // The bill FSMs are cached here and used only when the dynamic objects move.
            Transform systems = GameObject.Find("Systems").transform;
            elecBills = systems.Find("ElectricityBills").GetComponent<PlayMakerFSM>();
            phoneBills = systems.Find("PhoneBills").GetComponent<PlayMakerFSM>();

            murderTrigger = FirstInitialize(playerHouse.transform, "MurdererSpawn");
            suskiTrigger = FirstInitialize(jobs.transform, "Suski/SuskiStages/Sleep1");

            Transform bedroomLOD = playerHouse.transform.Find("Building/BEDROOM1/LOD_bedroom1");
            poster1 = FirstInitialize(bedroomLOD, "Poster1");
            poster2 = FirstInitialize(bedroomLOD, "Poster2");
            poster3 = FirstInitialize(bedroomLOD, "Poster3");

            clock = FirstInitialize(playerHouse.transform, "Building/Dynamics/SuomiClock");
            scale = FirstInitialize(playerHouse.transform, "Building/BEDROOM2/LOD_bedroom2/SCALE");
            partsMagazine = FirstInitialize(GameObject.Find("ITEMS").transform, "parts magazine(itemx)");
        }

        /// <summary>
        /// Finds the object under parent by path and appends its current parent, local position and
        /// local Euler angles to the three lists. It must run before anything moves the object, so
        /// that TeleportObjectHome can restore it exactly.
        /// </summary>
        GameObject FirstInitialize(Transform parent, string path)
        {
            GameObject obj = parent.Find(path).gameObject;
            originalObjectParent.Add(obj.transform.parent);
            originalObjectLocation.Add(obj.transform.localPosition);
            originalObjectRotation.Add(obj.transform.localEulerAngles);
            return obj;
        }

        /// <summary>
        /// Hides the belongings and tells the Movebox component to show them as boxed. The clock is
        /// not deactivated; it is moved to local (0, -30, -30) relative to its current parent, and
        /// a later teleport places it again. fines is left untouched.
        /// </summary>
        void BoxPersonalObjects()
        {
            phone.SetActive(false);
            map.SetActive(false);
            computer.SetActive(false);
            poster1.SetActive(false);
            poster2.SetActive(false);
            poster3.SetActive(false);
            clock.transform.localPosition = new Vector3(0, -30, -30);
            scale.SetActive(false);
            partsMagazine.SetActive(false);
            moveBox.GetComponent<Movebox>().Box();
        }

        /// <summary>
        /// Moves index 4 to 8 objects into the apartment. The mailbox is placed at the same
        /// coordinates as dummyMailbox, so the dummy is hidden while the real one stands there. The
        /// home TV is given ELEC_CUTOFF only if its Open bool is true, and the apartment TV copy is
        /// activated.
        /// </summary>
        void TeleportDynamicObjectsApt()
        {
            TeleportObjectApt(4, mailBox, new Vector3(-1314.67f, 2.03f, 1104.16f), new Vector3(270, 120.3f, 0));
            letterOriginalState = LetterProcyon.activeSelf;
            LetterProcyon.SetActive(false);
            dummyMailbox.SetActive(false);

            TeleportObjectApt(5, tvPrograms, new Vector3(-1285.6f, 0.9f, 1074.045f), new Vector3(0, 120, 0));
            // setParentNull is false here and for suskiTrigger, so both keep their parents and
            // receive these coordinates relative to those parents.
            TeleportObjectApt(6, rallySound, new Vector3(-1285.6f, 0.9f, 1074.045f), new Vector3(0, 120, 0), false);
            if (homeTv.Fsm.GetFsmBool("Open").Value)
            {
                homeTv.SendEvent("ELEC_CUTOFF");
            }
            tv.SetActive(true);

            // Saves the bill FSM floats by index before NextCutoff is set to infinity. The move
            // home uses these saved values.
            for (int i = 0; i < elecOriginalValues.Length; i++)
            {
                elecOriginalValues[i] = elecBills.FsmVariables.FloatVariables[i].Value;
            }
            for (int i = 0; i < phoneOriginalValues.Length; i++)
            {
                phoneOriginalValues[i] = phoneBills.FsmVariables.FloatVariables[i].Value;
            }
            elecBills.Fsm.GetFsmFloat("NextCutoff").Value = Mathf.Infinity;
            phoneBills.Fsm.GetFsmFloat("NextCutoff").Value = Mathf.Infinity;
            // GLOBALEVENT is sent after NextCutoff changes so each bill FSM runs again with the
            // new value.
            elecBills.SendEvent("GLOBALEVENT");
            phoneBills.SendEvent("GLOBALEVENT");

            TeleportObjectApt(7, murderTrigger, new Vector3(-1282.886f, 0.5f, 1079.354f), new Vector3(0, 212.15f, 0));
            TeleportObjectApt(8, suskiTrigger, new Vector3(-1286.48f, 0.6f, 1081.28f), new Vector3(0, 121f, 0), false);
            dynamicObjectsInApartment = true;
        }

        /// <summary>
        /// Reverses TeleportDynamicObjectsApt: it restores indices 4 to 8 from the recorded
        /// transforms, shows dummyMailbox again, hides the apartment TV, and gives the home TV
        /// ELEC_CUTOFF only if its Open bool is false.
        /// </summary>
        void TeleportDynamicObjectsHome()
        {
            TeleportObjectHome(4, mailBox, true);
            LetterProcyon.SetActive(letterOriginalState);
            dummyMailbox.SetActive(true);

            TeleportObjectHome(5, tvPrograms);
            TeleportObjectHome(6, rallySound, false);
            tv.SetActive(false);
            if (!homeTv.Fsm.GetFsmBool("Open").Value)
            {
                homeTv.SendEvent("ELEC_CUTOFF");
            }

            // Electricity index 6 is summed rather than restored. For example, 20 saved plus 5 now
            // gives 25. Index 1 is put back to its saved value, and indices 0 and 2 to 5 keep
            // their current values.
            elecOriginalValues[6] += elecBills.FsmVariables.FloatVariables[6].Value;
            elecBills.FsmVariables.FloatVariables[1].Value = elecOriginalValues[1];
            elecBills.FsmVariables.FloatVariables[6].Value = elecOriginalValues[6];
            // For the phone bills, index 10 is summed the same way, indices 0 to 4 are restored,
            // and indices 5 to 9 keep their current values.
            phoneOriginalValues[10] += phoneBills.FsmVariables.FloatVariables[10].Value;
            for (int i = 0; i < 5; i++)
            {
                phoneBills.FsmVariables.FloatVariables[i].Value = phoneOriginalValues[i];
            }
            phoneBills.FsmVariables.FloatVariables[10].Value = phoneOriginalValues[10];

            TeleportObjectHome(7, murderTrigger);
            TeleportObjectHome(8, suskiTrigger);
            dynamicObjectsInApartment = false;
        }

        /// <summary>
        /// Places the belongings at fixed world positions in the apartment, unparented. The true
        /// forceActivate argument re-shows objects that BoxPersonalObjects hid. fines keeps its
        /// current active state.
        /// </summary>
        void TeleportObjectsApt()
        {
            TeleportObjectApt(0, phone, new Vector3(-1285.4f, 0.83f, 1080.1f), new Vector3(270, 301.2f, 0), true, true);
            // Swaps the modem cord meshes to the apartment cord shapes. TeleportObjectsHome puts
            // back the meshes saved in InitializeHall.
            cordOut.mesh = aptModemCordOut.GetComponent<MeshFilter>().mesh;
            cordIn.mesh = aptModemCordIn.GetComponent<MeshFilter>().mesh;
            TeleportObjectApt(1, map, new Vector3(-1285.5f, 1.63f, 1080.5f), new Vector3(270, 255.2f, 0), true, true);
            TeleportObjectApt(2, fines, new Vector3(-1285f, 0.83f, 1080.6f), new Vector3(0, 120, 0), true, false);
            TeleportObjectApt(3, computer, new Vector3(-1281.67f, 1f, 1079.84f), new Vector3(270f, 151.2f, 0), true, true);

            TeleportObjectApt(9, poster1, new Vector3(-1284.16f, 1.7f, 1078.72f), new Vector3(0, 302, 0), true, true);
            TeleportObjectApt(10, poster2, new Vector3(-1281.87f, 1.6f, 1078.01f), new Vector3(0, 122.1f, 0), true, true);
            TeleportObjectApt(11, poster3, new Vector3(-1281.08f, 1.7f, 1080.04f), new Vector3(0, 31, 0), true, true);
            TeleportObjectApt(12, clock, new Vector3(-1286.939f, 2.12f, 1077.971f), new Vector3(0, 211, 0), true, true);
            TeleportObjectApt(13, scale, new Vector3(-1285.539f, 0.2f, 1079.371f), new Vector3(270f, 218f, 0), true, true);
            TeleportObjectApt(14, partsMagazine, new Vector3(-1286.66f, 0.94f, 1083.07f), new Vector3(0, 225.2f, 0), true, true);

            objectsInApartment = true;
            moveBox.GetComponent<Movebox>().Unbox();
        }

        /// <summary>
        /// Returns the belongings to their recorded parents and local transforms, and restores the
        /// original cord meshes captured before any swap.
        /// </summary>
        void TeleportObjectsHome()
        {
            TeleportObjectHome(0, phone, true);
            cordOut.mesh = originalModemCordOut;
            cordIn.mesh = originalModemCordIn;
            TeleportObjectHome(1, map, true);
            TeleportObjectHome(2, fines, false);
            TeleportObjectHome(3, computer, true);

            TeleportObjectHome(9, poster1, true);
            TeleportObjectHome(10, poster2, true);
            TeleportObjectHome(11, poster3, true);
            TeleportObjectHome(12, clock, true);
            TeleportObjectHome(13, scale, true);
            TeleportObjectHome(14, partsMagazine, true);

            objectsInApartment = false;
            moveBox.GetComponent<Movebox>().Unbox();
        }


        /// <summary>
        /// Captures the phone's original cord meshes once, at startup, so TeleportObjectsHome has
        /// them to restore.
        /// </summary>
        void InitializeHall()
        {
            cordOut = phone.transform.Find("Cord/ModemCords/ModemCordOut").GetComponent<MeshFilter>();
            originalModemCordOut = cordOut.mesh;
            cordIn = phone.transform.Find("Cord/ModemCords/ModemCordIn").GetComponent<MeshFilter>();
            originalModemCordIn = cordIn.mesh;

            table = PrefabInstantiate(table, new Vector3(-1285.19f, 0.56f, 1080.28f), new Vector3(0, 31, 0));
        }

        void InitializeBedroom()
        {
            // The bed is cloned from YARD with its active state kept. Its first child
            // SphereCollider radius is set to 0.7.
            bed = CopyObject(playerHouse.transform, "Building/BEDROOM1/LOD_bedroom1/Sleep", new Vector3(-1282.23f, 0.9f, 1078.32f), new Vector3(0, 300, 0), false);
            bed.GetComponentInChildren<SphereCollider>().radius = 0.7f;

            bedroom = PrefabInstantiate(bedroom, new Vector3(-1281.9f, 0.3f, 1079.96f), new Vector3(0, 30, 0));
        }

        void InitializeSecondBedroom()
        {
            bedroom2 = PrefabInstantiate(bedroom2, new Vector3(-1286.48f, 0.3f, 1081.28f), new Vector3(0, 31, 0));
        }



        /// <summary>
        /// Re-enables the bed at the same position InitializeBedroom used, and turns on the save
        /// point.
        /// </summary>
        public void InitializeOwnershipFunctions()
        {
            bed.SetActive(true);
            bed.transform.position = new Vector3(-1282.23f, 0.9f, 1078.32f);

            savePoint.SetActive(true);
        }

        /// <summary>
        /// Turns off the save point, closes every open front door and, unless keepBedActive is
        /// true, hides the bed. If belongings are in the apartment, they are boxed and the box is
        /// set at a fixed spot and heading.
        /// </summary>
        public void RemoveOwnershipFunctions(bool keepBedActive = false)
        {
            savePoint.SetActive(false);
            if (objectsInApartment)
            {
                BoxPersonalObjects();
                moveBox.transform.position = new Vector3(-1284.383f, 0.074f, 1083.267f);
                moveBox.transform.eulerAngles = new Vector3(0, 212.3f, 0);
            }
            for (int i = 0; i < newFrontDoor.Length; i++)
            {
                NoPlaymakerDoor noPlaymakerDoor = newFrontDoor[i].GetComponent<NoPlaymakerDoor>();
                if (noPlaymakerDoor.open)
                {
                    noPlaymakerDoor.Close();
                }
            }
            if (!keepBedActive)
            {
                bed.SetActive(false);
            }
        }

        void InitializeLivingroom()
        {
            // homeTv is YARD's own TV switch. The dynamic-object moves send it ELEC_CUTOFF
            // depending on its Open bool.
            homeTv = playerLivingroom.Find("TV/Switch").GetComponent<PlayMakerFSM>();

            livingRoom = PrefabInstantiate(livingRoom, new Vector3(-1285.4f, 1f, 1074.515f), new Vector3(0, 120, 0));
            // The TV switch clone gets its SphereCollider disabled and its FSM handed to the
            // TvKnob. Update then drives the knob through the raycast on oldTvKnob1.
            tv = CopyObject(playerLivingroom, "TV/Switch", livingRoom.transform.position, Vector3.zero, true);
            tv.GetComponent<SphereCollider>().enabled = false;
            PlayMakerFSM tvFSM = tv.GetComponent<PlayMakerFSM>();
            TvKnob tvKnob = livingRoom.transform.Find("oldTvKnob1").GetComponent<TvKnob>();
            tvKnob.switchFSM = tvFSM;
            tvKnob.Initialize();
        }

        void InitializeBathroom()
        {
            // The save point is cloned from YARD's living room with its active state kept. Start
            // and the ownership methods then switch it on or off.
            savePoint = CopyObject(playerLivingroom, "LOD_livingroom/SAVEGAME", new Vector3(-1286.642f, 0.8f, 1078.346f), Vector3.zero, false);

            wcModel = PrefabInstantiate(wcModel, new Vector3(-1286.6f, 0.52f, 1079.1f), new Vector3(-2.05f, 30.84f, 0.1f));
            wc = CopyObject(perajarvi.transform, "TerraceHouse/Apartments/LOD2/LOD/WC", new Vector3(-1286.455f, 1.04f, 1079.655f), new Vector3(270, 166f, 0), false);
            // Keeps only the Shower child of the WC clone. Destroy is deferred to the end of the
            // frame, so removing children while iterating the transform does not change the loop.
            foreach (Transform child in wc.transform)
            {
                if (child.gameObject.name != "Shower")
                {
                    Destroy(child.gameObject);
                }
            }
        }

        void InitializeKitchen()
        {
            // In the stove clone's Simulation FSM, FireHazardTolerance and kWhModifier are set to
            // infinity.
            stove = CopyObject(playerHouse.transform, "Building/KITCHEN/OvenStove", new Vector3(-1287.315f, 1f, 1080.415f), new Vector3(270f, 212, 0), false);
            PlayMakerFSM simulation = stove.transform.Find("Simulation").GetComponent<PlayMakerFSM>();
            simulation.Fsm.GetFsmFloat("FireHazardTolerance").Value = Mathf.Infinity;
            simulation.Fsm.GetFsmFloat("kWhModifier").Value = Mathf.Infinity;
            tap = CopyObject(perajarvi.transform, "TerraceHouse/Apartments/LOD2/LOD/KITCHEN/KitchenWaterTap", new Vector3(-1287.095f, 1.09f, 1079.395f), new Vector3(270, 212, 0), false);
            kitchen = PrefabInstantiate(kitchen, new Vector3(-1287.76f, 1.37f, 1080.1f), new Vector3(0, 300, 0));
            // The fridge door's NoPlaymakerDoor component is enabled and given a rate of 230.
            NoPlaymakerDoor fridgeDoor = kitchen.transform.Find("pivot/fridgeDoor").gameObject.GetComponent<NoPlaymakerDoor>();
            fridgeDoor.enabled = true;
            fridgeDoor.rate = 230f;
        }

        void InitializeStructure()
        {
            // The box is created at boxPos and boxRot, which must be set before Start. Its ac
            // reference lets Movebox call back into this controller.
            moveBox = PrefabInstantiate(moveBox, boxPos, boxRot);
            moveBox.GetComponent<Movebox>().ac = this;

            doorParents = new Transform[2];
            whiteDoors = new GameObject[3];

            // MakeDoor hides every existing child of these two door parents, then adds the new
            // door under each.
            doorParents[0] = house.transform.Find("LOD2/DoorsApartment2/DoorFront");
            doorParents[1] = house.transform.Find("LOD2/DoorsApartment2/DoorRear");

            newFrontDoor[0] = MakeDoor(newFrontDoor[0], doorParents[0], new Vector3(0, -0.05f, -1f), new Vector3(90, 0, 0));
            newFrontDoor[1] = MakeDoor(newFrontDoor[1], doorParents[1], new Vector3(0, -0.05f, -1f), new Vector3(90, 0, 0));

            whiteDoors[0] = CopyObject(perajarvi.transform, "TerraceHouse/Apartments/LOD2/LOD/DoorWhite", new Vector3(-1285.185f, 1.2f, 1081.155f), new Vector3(270f, 32f, 0), false);
            whiteDoors[1] = CopyObject(perajarvi.transform, "TerraceHouse/Apartments/LOD2/LOD/DoorWhite", new Vector3(-1283.056f, 1.2f, 1080.665f), new Vector3(270f, 212f, 0), false);
            whiteDoors[2] = CopyObject(perajarvi.transform, "TerraceHouse/Apartments/LOD2/LOD/DoorWhite", new Vector3(-1286.115f, 1.2f, 1077.805f), new Vector3(270f, 32f, 0), false);

            // Hide window glass
            house.Find("GlassGeneric").gameObject.SetActive(false);
            // Glass with wall behind
            glass = house.Find("rowhouse_glass2");
            // The row-house glass gets glassMaterial and has reflection probes turned off.
            glass.GetComponent<MeshRenderer>().material = glassMaterial;
            glass.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            glass.gameObject.SetActive(true);

            aptCollider = PrefabInstantiate(aptCollider, new Vector3(-1284.39f, 0.66f, 1080.38f), new Vector3(0, 31, 0));
            houseCollider = PrefabInstantiate(houseCollider, new Vector3(-9.7f, 0f, 9.8f), Vector3.zero);

            // The dummy mailbox is a forced-active clone at the real mailbox's apartment
            // coordinates. Only Hatch and mailbox_bottom_player are kept, and every PlayMakerFSM
            // in it is destroyed.
            dummyMailbox = CopyObject(playerHouse.transform, "PlayerMailBox", new Vector3(-1314.67f, 2.03f, 1104.16f), new Vector3(270, 120.3f, 0), true);
            foreach (Transform child in dummyMailbox.transform)
            {
                string childName = child.gameObject.name;
                if (childName != "Hatch" && childName != "mailbox_bottom_player")
                {
                    Destroy(child.gameObject);
                }
            }
            foreach (PlayMakerFSM fsm in dummyMailbox.GetComponentsInChildren<PlayMakerFSM>())
            {
                Destroy(fsm);
            }
        }

        /// <summary>
        /// Clones the same LIGHT object six times. Each switch is stored in a fixed slot whose
        /// order must match lightSwitchesState. Switch 1 keeps its own local y; the other five get
        /// a full local position.
        /// </summary>
        void InitializeLights()
        {
            hallwayLight = CopyObject(jobs.transform, "HouseDrunkNew/LOD1/LIGHT", new Vector3(-1284.659f, 2.75f, 1080.74f), new Vector3(270, 122, 0), false);
            lightSwitches[0] = hallwayLight.transform.Find("switch_drunkhouse").gameObject;
            lightSwitches[0].transform.localPosition = new Vector3(-1.066f, 0.582f, -1.3f);
            lightSwitches[0].transform.localEulerAngles = Vector3.zero;

            room1Light = CopyObject(jobs.transform, "HouseDrunkNew/LOD1/LIGHT", new Vector3(-1282.259f, 2.75f, 1079.34f), new Vector3(270, 33, 0), false);
            lightSwitches[1] = room1Light.transform.Find("switch_drunkhouse").gameObject;
            lightSwitches[1].transform.localPosition = new Vector3(-1.296f, lightSwitches[1].transform.localPosition.y, -1.3f);

            livingRoomLight = CopyObject(jobs.transform, "HouseDrunkNew/LOD1/LIGHT", new Vector3(-1285.759f, 2.75f, 1076.24f), new Vector3(270, 122, 0), false);
            lightSwitches[2] = livingRoomLight.transform.Find("switch_drunkhouse").gameObject;
            lightSwitches[2].transform.localPosition = new Vector3(-1.986f, -0.088f, -1.3f);

            bathroomLight = CopyObject(jobs.transform, "HouseDrunkNew/LOD1/LIGHT", new Vector3(-1286.359f, 2.75f, 1078.739f), new Vector3(270, 122, 0), false);
            lightSwitches[3] = bathroomLight.transform.Find("switch_drunkhouse").gameObject;
            lightSwitches[3].transform.localPosition = new Vector3(-0.276f, -0.738f, -1.3f);
            lightSwitches[3].transform.localEulerAngles = Vector3.zero;

            kitchenLight = CopyObject(jobs.transform, "HouseDrunkNew/LOD1/LIGHT", new Vector3(-1288.659f, 2.75f, 1078.539f), new Vector3(270, 122, 0), false);
            lightSwitches[4] = kitchenLight.transform.Find("switch_drunkhouse").gameObject;
            lightSwitches[4].transform.localPosition = new Vector3(-0.406f, -1.088f, -1.3f);

            room2Light = CopyObject(jobs.transform, "HouseDrunkNew/LOD1/LIGHT", new Vector3(-1286.359f, 2.75f, 1081.94f), new Vector3(270, 302.2f, 0), false);
            lightSwitches[5] = room2Light.transform.Find("switch_drunkhouse").gameObject;
            lightSwitches[5].transform.localPosition = new Vector3(-0.266f, 1.33f, -1.3f);
            lightSwitches[5].transform.localEulerAngles = Vector3.zero;

            // Every light's LightJokke child is moved to local (0, 0, -0.25).
            for (int i = 0; i < lightSwitches.Length; i++)
            {
                lightSwitches[i].transform.parent.Find("LightJokke").localPosition = new Vector3(0, 0, -0.25f);
            }
            
        }

        void Update()
        {
            // Interactions run when the player is within 50 of the row house or within 18 of
            // YARD's living room. The row-house-only steps run only within 50. Beyond 50, the
            // dynamic objects go home and the renderers are hidden. At exactly 50, neither the
            // row-house branch nor the far branch runs.
            var distanceFromAptToHouse = Vector3.Distance(player.position, house.position);
            var distanceFromAptToHome = Vector3.Distance(player.position, playerLivingroom.position);
            if (distanceFromAptToHouse < 50 || distanceFromAptToHome < 18)
            {
                if (distanceFromAptToHouse < 50)
                {
                    // The check is made on every frame within 50, so a change of keys while nearby
                    // moves the dynamic objects on the next frame.
                    if (!dynamicObjectsInApartment && keys)
                    {
                        TeleportDynamicObjectsApt();
                    }
                    else if (dynamicObjectsInApartment && !keys)
                    {
                        TeleportDynamicObjectsHome();
                    }
                    // While the player has a parent transform, any set CigaretteBurn flag is
                    // cleared.
                    if (player.parent != null && cigarFSM.Fsm.GetFsmBool("CigaretteBurn").Value)
                    {
                        cigarFSM.Fsm.GetFsmBool("CigaretteBurn").Value = false;
                    }
                    if (LOD)
                    {
                        ToggleLOD(true);
                    }
                    // Within 10 of the row house, the ball is snapped to a fixed local position
                    // and made kinematic. Beyond 10, it is released. At exactly 10, neither branch
                    // runs, and stuckBall keeps both branches from repeating.
                    if (distanceFromAptToHouse < 10 && !stuckBall)
                    {
                        ball.localPosition = new Vector3(-43.856f, -0.407f, -2.643f);
                        ball.GetComponent<Rigidbody>().isKinematic = true;
                        stuckBall = true;
                    }
                    else if (distanceFromAptToHouse > 10 && stuckBall)
                    {
                        ball.GetComponent<Rigidbody>().isKinematic = false;
                        stuckBall = false;
                    }
                }
                RaycastHit hit;
                // The ray goes from the mouse position through the main camera. Each check below
                // has its own maximum hit distance: 1, 1.5 or 3.
                if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    var hitTransform = hit.transform;
                    if (hit.distance <= 1)
                    {
                        // With keys, left click toggles the NoPlaymakerDoor on the trigger's
                        // parent.
                        if (hitTransform.name == "doorTrigger" && keys)
                        {
                            Use = true;
                            var door = hitTransform.parent.GetComponent<NoPlaymakerDoor>();
                            if (Input.GetKeyDown(KeyCode.Mouse0))
                            {
                                if (door.open)
                                {
                                    door.Close();
                                }
                                else
                                {
                                    door.Open();
                                }
                            }
                        }
                        if (hitTransform.gameObject == moveBox)
                        {
                            var mB = moveBox.GetComponent<Movebox>();
                            // At the apartment spot with keys, Use unboxes into the apartment when
                            // inPlaceBox is false, and boxes when inPlaceBox is true and the
                            // belongings are in the apartment. The home spot mirrors this, with
                            // !objectsInApartment deciding when to box.
                            if (mB.inPlaceApt && keys)
                            {
                                if (mB.interactionText != "")
                                {
                                    Use = true;
                                    Interaction = mB.interactionText;
                                }
                                if (cInput.GetButtonDown("Use"))
                                {
                                    if (!mB.inPlaceBox)
                                    {
                                        TeleportObjectsApt();
                                    }
                                    else if (mB.inPlaceBox && objectsInApartment)
                                    {
                                        BoxPersonalObjects();
                                    }
                                }
                            }
                            else if (mB.inPlaceHome)
                            {
                                if (mB.interactionText != "")
                                {
                                    Use = true;
                                    Interaction = mB.interactionText;
                                }
                                if (cInput.GetButtonDown("Use"))
                                {
                                    if (!mB.inPlaceBox)
                                    {
                                        TeleportObjectsHome();
                                    }
                                    else if (mB.inPlaceBox && !objectsInApartment)
                                    {
                                        BoxPersonalObjects();
                                    }
                                }
                            }
                        }
                        else if (Interaction == "retrieve objects" || Interaction == "pack up objects")
                        {
                            Interaction = "";
                        }
                        if (hitTransform.name == "oldTvKnob1")
                        {
                            Use = true;
                            hitTransform.GetComponent<TvKnob>().Rotate();
                        }
                    }
                    // Left click on the key trigger within 1.5 calls the landlord's BillsOutdated
                    // with false.
                    if (hit.distance <= 1.5f && hitTransform.name == "placeKeysTrigger" && keys)
                    {
                        Use = true;
                        Interaction = "return keys and move out";
                        if (Input.GetKeyDown(KeyCode.Mouse0))
                        {
                            landlordComponent.BillsOutdated(false);
                        }
                    }
                    // This runs on every frame the ray hits the screen filter within 3 while
                    // NightProgram is active. At 60 frames per second, PlayerFatigue rises by
                    // about 0.6 each second.
                    if (hit.distance <= 3f && hitTransform.name == "oldTvScreenFilter" && nightProgram.activeSelf)
                    {
                        HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmFloat("PlayerFatigue").Value += 0.01f;
                    }
                }
            }
            if (distanceFromAptToHouse > 50)
            {
                if (dynamicObjectsInApartment)
                {
                    TeleportDynamicObjectsHome();
                }
                if (!LOD)
                {
                    // Before hiding, KILJUGUY, if found, has its y position set to 0.
                    if (kiljuGuy != null)
                    {
                        kiljuGuy.transform.position = new Vector3(kiljuGuy.transform.position.x, 0f, kiljuGuy.transform.position.z);
                    }
                    ToggleLOD(false);
                }
            }
        }

        /// <summary>
        /// Enables or disables every MeshRenderer in the six apartment pieces, then records LOD as
        /// the opposite of value, so LOD is true while hidden.
        /// </summary>
        void ToggleLOD(bool value)
        {
            ChangeMeshRenderers(table, value);
            ChangeMeshRenderers(livingRoom, value);
            ChangeMeshRenderers(bedroom, value);
            ChangeMeshRenderers(bedroom2, value);
            ChangeMeshRenderers(kitchen, value);
            ChangeMeshRenderers(wcModel, value);
            LOD = !value;
        }

        void ChangeMeshRenderers(GameObject gameObject, bool value)
        {
            // GetComponentsInChildren also returns the root's own renderer. By default it skips
            // children that are inactive.
            if (gameObject.GetComponent<MeshRenderer>() != null)
            {
                gameObject.GetComponent<MeshRenderer>().enabled = value;
            }
            foreach (MeshRenderer mr in gameObject.GetComponentsInChildren<MeshRenderer>())
            {
                mr.enabled = value;
            }
        }

        /// <summary>
        /// The instance is created without a parent, so these local values act as world position
        /// and rotation.
        /// </summary>
        GameObject PrefabInstantiate(GameObject prefab, Vector3 position, Vector3 rotation)
        {
            prefab = Instantiate(prefab);
            prefab.transform.localPosition = position;
            prefab.transform.localEulerAngles = rotation;

            return prefab;
        }

        /// <summary>
        /// Clones a scene object found by path and places the clone at world coordinates. The clone
        /// keeps the source's active state unless forceActivate is true.
        /// </summary>
        GameObject CopyObject(Transform parent, string path, Vector3 position, Vector3 rotation, bool forceActivate = false)
        {
            GameObject obj = parent.Find(path).gameObject;
            obj = Instantiate(obj);
            obj.transform.SetParent(null);
            obj.transform.localPosition = position;
            obj.transform.localEulerAngles = rotation;
            if (forceActivate)
            {
                obj.SetActive(true);
            }

            return obj;
        }
        /// <summary>
        /// With setParentNull false, the object stays under its current parent and position and
        /// rotation are applied relative to it. objNumber is not read here.
        /// </summary>
        void TeleportObjectApt(int objNumber, GameObject newObj, Vector3 position, Vector3 rotation, bool setParentNull = true, bool forceActivate = false)
        {
            if (setParentNull)
            {
                newObj.transform.SetParent(null);
            }
            newObj.transform.localPosition = position;
            newObj.transform.localEulerAngles = rotation;
            if (forceActivate)
            {
                newObj.SetActive(true);
            }
        }

        /// <summary>
        /// Restores the parent, local position and local rotation recorded for objNumber. The index
        /// must match the FirstInitialize order described at the lists.
        /// </summary>
        void TeleportObjectHome(int objNumber, GameObject newObj, bool forceActivate = false)
        {
            newObj.transform.SetParent(originalObjectParent[objNumber]);
            newObj.transform.localPosition = originalObjectLocation[objNumber];
            newObj.transform.localEulerAngles = originalObjectRotation[objNumber];
            if (forceActivate)
            {
                newObj.SetActive(true);
            }
        }

        /// <summary>
        /// Existing children are deactivated before the new door is added, so the new door is not
        /// caught by the loop. The caller replaces its array entry with the returned instance.
        /// </summary>
        GameObject MakeDoor(GameObject door, Transform parent, Vector3 position, Vector3 rotation)
        {
            foreach (Transform child in parent)
            {
                child.gameObject.SetActive(false);
            }
            GameObject newDoor = Instantiate(door);
            newDoor.transform.SetParent(parent);
            newDoor.transform.localPosition = position;
            newDoor.transform.localEulerAngles = rotation;
            return newDoor;
        }

        /// <summary>
        /// Reads and writes the PlayMaker global bool GUIuse on every access. Update sets it true
        /// each frame the player aims at something usable here.
        /// </summary>
        bool Use
        {
            get { return HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmBool("GUIuse").Value; }
            set { HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmBool("GUIuse").Value = value; }
        }

        /// <summary>
        /// Reads and writes the PlayMaker global string GUIinteraction, which Update fills with the
        /// prompt text.
        /// </summary>
        string Interaction
        {
            get { return HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmString("GUIinteraction").Value; }
            set { HutongGames.PlayMaker.FsmVariables.GlobalVariables.FindFsmString("GUIinteraction").Value = value; }
        }

        /// <summary>
        /// Sets only the box's world position. Its rotation is left as it was.
        /// </summary>
        public void ResetBox()
        {
            moveBox.transform.position = new Vector3(-7.87f, -0.29f, 14.28f);
        }

        /// <summary>
        /// Looks up CanTrigger by its full path and sends it STOP. Nothing happens if the object is
        /// not found.
        /// </summary>
        public void OnSaveFixes()
        {
            GameObject cupBuyer = GameObject.Find("JOBS/HouseDrunkNew/BeerCampNew/BeerCamp/KiljuBuyer/CanTrigger");
            if (cupBuyer != null)
            {
                cupBuyer.GetComponent<PlayMakerFSM>().SendEvent("STOP");
            }
        }
    }
}
