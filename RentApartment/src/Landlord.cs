/*
 * Runs a landlord character that rents the apartment by the week and tracks whether the rent is
 * paid. Update watches the game's GlobalDay and, once per change, runs UpdateLandlord to advance
 * the rent and waiting counters. It also shows or hides the landlord by distance and state, and
 * evicts a tenant who sleeps nearby with rent long overdue. Entering the trigger starts the
 * Dialogue coroutine, which polls input each frame and hands off to GiveKeys or GiveRent. Those
 * settle payment through BillsUpToDate, while BillsOutdated takes the keys away. The counters are
 * read from SaveData by LoadSave and written back by the mod's OnSave.
 */
using MSCLoader;
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using static HutongGames.PlayMaker.FsmVariables;
using rand = UnityEngine.Random;

namespace RentApartment
{
    class Landlord : MonoBehaviour
    {
        /// <summary>
        /// Weekly rent in marks. Buying keys costs this plus extraPrice, while the weekly payment
        /// in GiveRent charges this alone.
        /// </summary>
        float basePrice = 1350f;
        /// <summary>
        /// Surcharge on the next key purchase. It grows by 350 on each lock change, returns to 0 in
        /// BillsUpToDate, and is stored in SaveData as dontTouch.
        /// </summary>
        public float extraPrice = 0;
        /// <summary>
        /// Number of day changes one payment covers; it is also the length of a waiting period
        /// counted in waitDays.
        /// </summary>
        int billingDay = 7;
        /// <summary>
        /// Day count at which an unpaid tenant loses the flat: the 7 paid days plus 3 days late.
        /// </summary>
        int maxDaysWithoutBills = 10;
        /// <summary>
        /// Subtitle, Interaction and Use wrap PlayMaker global variables, looking each one up by
        /// name on every read or write.
        /// </summary>
        string Subtitle { get { return GlobalVariables.FindFsmString("GUIsubtitle").Value; } set { GlobalVariables.FindFsmString("GUIsubtitle").Value = value; } }
        string Interaction { get { return GlobalVariables.FindFsmString("GUIinteraction").Value; } set { GlobalVariables.FindFsmString("GUIinteraction").Value = value; } }
        bool Use { get { return GlobalVariables.FindFsmBool("GUIuse").Value; } set { GlobalVariables.FindFsmBool("GUIuse").Value = value; } }

        public ApartmentController ac;
        Fsm sunFSM;
        Animator animator;
        GameObject landlordMesh, sleepEyes, sofaBed;
        public GameObject pirateEyepatch;
        /// <summary>
        /// Set while a Dialogue coroutine owns the conversation, so OnTriggerStay does not start
        /// another one each physics step. Only a successful payment or Reset clears it.
        /// </summary>
        bool startedKeysCoroutine;
        /// <summary>
        /// Keeps the Dialogue loops polling; GiveKeys, GiveRent and Reset clear it to end the loop.
        /// </summary>
        bool awaitingResponse;
        bool pirate;
        public int lastUpdateDay,
                   billsDayCount;
        public bool billsPaid,
                    lateBills,
                    changedLock,
                    kickedOut,
                    wait;
        public int waitDays;

        float dist;

        void Start()
        {
            // When ModLoader.CheckSteam() returns false, SetLandlordMesh shows and hides the
            // eyepatch together with the body.
            pirate = !ModLoader.CheckSteam();
            // The counters must be loaded before ActivateLandlordIfNeeded at the end of Start,
            // which decides visibility from them.
            LoadSave();
            landlordMesh = transform.Find("bodymesh").gameObject;
            animator = GetComponent<Animator>();
            animator.SetBool("giving", false);
            sunFSM = GameObject.Find("MAP").transform.Find("SUN/Pivot/SUN").GetComponent<PlayMakerFSM>().Fsm;
            sleepEyes = ac.player.Find("Pivot/AnimPivot/Camera/FPSCamera/FPSCamera/SleepEyes").gameObject;
            sofaBed = GameObject.Find("ITEMS").transform.Find("sofa(itemx)").gameObject;

            ActivateLandlordIfNeeded();
        }

        void SetLandlordMesh(bool value)
        {
            landlordMesh.SetActive(value);
            if (pirate)
            {
                pirateEyepatch.SetActive(value);
            }
        }

        void LoadSave()
        {
            SaveData data = SaveUtility.Load<SaveData>();

            lastUpdateDay = data.lastUpdateDay;
            billsDayCount = data.billsDayCount;
            billsPaid = data.billsPaid;
            lateBills = data.lateBills;
            changedLock = data.changedLock;
            kickedOut = data.kickedOut;
            wait = data.wait;
            waitDays = data.waitDays;
            // extraPrice comes back from the dontTouch field, which OnSave fills from it.
            extraPrice = data.dontTouch;
        }

        void OnTriggerStay(Collider other)
        {
	        // Fires only for the player, only when no conversation is running, and only while the
	        // landlord is visible. The burnt-house check runs first so Dialogue can read
	        // ac.houseBurnt.
	        if(other.gameObject.name == "PLAYER" && !startedKeysCoroutine && landlordMesh.activeSelf == true)
            {
                ac.CheckHouseBurnt();
                StartCoroutine(Dialogue());
                startedKeysCoroutine = true;
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.name == "PLAYER")
            {
                // Leaving the trigger stops the conversation and clears its flags, so walking back
                // in starts a fresh Dialogue.
                Reset();
            }
        }

        void Update()
        {
            // UpdateLandlord stores the current day in lastUpdateDay, so it runs once per day
            // change. A jump of several days still counts as one.
            if(GlobalVariables.GetFsmInt("GlobalDay").Value != lastUpdateDay)
            {
                // The coroutine never yields before its end, so all of its work happens inside
                // this call.
                StartCoroutine(UpdateLandlord());
            }

            dist = Vector3.Distance(ac.player.position, transform.position);
            // Visibility is rechecked in a ring from 70 to 110 units away, so the landlord appears
            // or vanishes while the player is far off.
            if (dist > 70f && dist < 110f)
            {
                ActivateLandlordIfNeeded();
            }

            if(dist < 12f)
            {
                // Active SleepEyes stands for the player sleeping within 12 units. This path
                // evicts a tenant whose count has reached 10 even when UpdateLandlord skips the
                // lock change because the player is within 40 units.
                if(sleepEyes.activeSelf == true)
                {
                    ActivateLandlordIfNeeded();
                    GameObject kiljuMurderer = ac.kiljuGuy.transform.Find("KiljuMurderer").gameObject;
                    if(kiljuMurderer != null && kiljuMurderer.activeSelf == true)
                    {
                        ac.kiljuGuy.transform.position = new Vector3(ac.kiljuGuy.transform.position.x, 0.4f, ac.kiljuGuy.transform.position.z);
                    }
                    if(billsDayCount >= maxDaysWithoutBills && !kickedOut)
                    {
                        // keepBed true is passed on to RemoveOwnershipFunctions. The bed is then
                        // moved to a fixed world position, and wait starts a 7-day block on
                        // renting.
                        BillsOutdated(true);
                        ac.bed.transform.position = new Vector3(-1284.136f, 0.074f, 1084.781f);
                        kickedOut = true;
                        wait = true;
                        if (ac.player.parent.parent.parent.gameObject == sofaBed)
                        {
                            sofaBed.transform.localPosition = new Vector3(-1284.136f, 0.35f, 1084.781f); //position fix for the bed if you wake up in the sofa
                        }
                    }
                }
                // After eviction, once the player has no parent transform, the bed is switched off
                // so it cannot be slept in while kickedOut stays true. Only BillsUpToDate clears
                // that flag.
                if (kickedOut && ac.bed.activeSelf == true && ac.player.parent == null)
                {
                    ac.bed.SetActive(false); //prevents sleeping in the bed
                }
            }
        }

        void ActivateLandlordIfNeeded()
        {
            // The landlord is shown when rent is unpaid or the keys are missing, but only in
            // daytime, and hidden once both are settled. Any other state leaves the mesh as it is,
            // so a landlord already visible at night stays visible.
            if ((billsPaid == false || ac.keys == false) && landlordMesh.activeSelf == false && sunFSM.GetFsmBool("Night").Value == false)
            {
                SetLandlordMesh(true);
            }
            else if (billsPaid == true && ac.keys == true && landlordMesh.activeSelf == true)
            {
                SetLandlordMesh(false);
            }
        }

        /// <summary>
        /// Example: paying leaves billsDayCount at 0. Seven day changes bring it to 7, which marks
        /// the rent late and brings the landlord back. Three more reach 10, and if the player is
        /// over 40 units away the lock is changed and the next keys cost 1350 + 350 = 1700.
        /// </summary>
        IEnumerator UpdateLandlord()
        {
            // Wait management
            if (wait == true)
            {
                // While wait is set, Dialogue refuses to rent. After billingDay day changes the
                // block lifts and waitDays restarts from 0.
                waitDays++;
                if(waitDays >= billingDay)
                {
                    waitDays = 0;
                    wait = false;
                }
            }

            // Bill day count management
            if (billsPaid == true || lateBills == true)
            {
                // The count advances only during a tenancy, paid or late. Once BillsOutdated
                // clears both flags it stays at 0.
                billsDayCount++;
            }
            if(billsDayCount >= billingDay)
            {
                billsPaid = false;
                lateBills = true;
            }

            // Change lock and increase price if the player hasn't paid after the max days were reached
            if (billsDayCount >= maxDaysWithoutBills && changedLock == false && dist > 40f)
            {
                // dist comes from the last Update frame. BillsOutdated then resets billsDayCount
                // to 0, so this fires once per lapse, and wait blocks renting for a week.
                changedLock = true;
                wait = true;
                extraPrice += 350f;
                BillsOutdated();
            }

            lastUpdateDay = GlobalVariables.GetFsmInt("GlobalDay").Value;
            // Rechecks visibility with the new counters, so a landlord who is owed rent appears on
            // the day it falls due.
            ActivateLandlordIfNeeded();
            yield break;
        }

        IEnumerator Dialogue()
        {
            // A burnt house ends the conversation at once, and a tenant who still holds keys loses
            // them.
            if (ac.houseBurnt)
            {
                Subtitle = "I'll never rent my apartment to the idiot that burns his house down!";
                if (ac.keys)
                {
                    BillsOutdated();
                }
                yield break;
            }
            // Every branch below ends without clearing startedKeysCoroutine. No new Dialogue
            // starts until a payment succeeds or the player leaves the trigger, and a paid-up
            // tenant with keys gets no line at all.
            if (wait == false)
            {
                if (ac.keys == false)
                {
                    Subtitle = "Hello, are you interested in renting my apartment?";
                    awaitingResponse = true;

                    // Polled once per frame. A Drunk press raises the giving animation, and from
                    // then on GiveKeys runs every frame until a click settles it. A changed lock
                    // only alters the spoken line; the surcharge itself lives in extraPrice.
                    while (awaitingResponse)
                    {
                        if (cInput.GetButtonDown("Drunk") && changedLock == false)
                        {
                            Subtitle = "Very nice, here you go, that will be " + basePrice + " marks please";
                            animator.SetBool("giving", true);
                        }
                        else if (cInput.GetButtonDown("Drunk") && changedLock == true)
                        {
                            Subtitle = "I had to change the lock so you'll pay for it!";
                            animator.SetBool("giving", true);
                        }
                        else if (cInput.GetButtonDown("Finger"))
                        {
                            Subtitle = "Go learn some manners and stop being an annoying prick";
                            animator.SetBool("giving", false);
                            // A refusal ends the conversation with startedKeysCoroutine still set,
                            // so the player must leave the trigger before asking again.
                            yield break;
                        }
                        if (animator.GetBool("giving"))
                        {
                            GiveKeys();
                        }
                        yield return null;
                    }
                    yield break; 
                }
                else if (ac.keys == true && billsPaid == false)
                {
                    Subtitle = "Hello, please pay the rent for this week";
                    awaitingResponse = true;
                    // giving is raised at once, so the tenant can pay without pressing anything
                    // first.
                    animator.SetBool("giving", true);

                    while (awaitingResponse)
                    {
                        // GiveRent runs while the keys are held. A failed payment removes them
                        // through BillsOutdated, and the giving animation is then dropped.
                        if (ac.keys == true)
                        {
                            GiveRent();
                        }
                        else if(animator.GetBool("giving"))
                        {
                            animator.SetBool("giving", false);
                        }
                        yield return null;
                    }
                }
                yield break;
            }
            if(wait == true)
            {
                // Both the lock-change and eviction paths set wait; the lock-change line takes
                // precedence when both flags are set.
                if(changedLock == true)
                {
                    Subtitle = "I changed the locks because you wouldn't pay the rent, if I let you rent the apartment again you'll pay for it";
                }
                else if(kickedOut == true)
                {
                    Subtitle = "I had to drag your ass out of my house because you wouldn't pay... You're lucky that nobody else wants to rent this place";
                }
                yield return new WaitForSeconds(5f);
                Subtitle = "If I don't find anyone willing to live here in a week you can rent it again... But you better pay!";
                awaitingResponse = true;
            }
        }

        void GiveKeys()
        {
            // A click counts only on an object named keysTrigger within 1 unit along the ray under
            // the mouse.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Example: after one lock change finalPrice is 1350 + 350 = 1700.
            float finalPrice = basePrice + extraPrice;
            if (Physics.Raycast(ray, out hit, 1f) && hit.transform.name == "keysTrigger")
            {
                FsmFloat money = GlobalVariables.GetFsmFloat("PlayerMoney");
                Use = true;
                Interaction = "rent apartment for a week and take keys, " + finalPrice + "mk";
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    if (money.Value >= finalPrice)
                    {
                        Subtitle = "Don't forget to pay the rent next week, I'll be here when it's time";
                        money.Value -= finalPrice;
                        // BillsUpToDate resets extraPrice to 0, and changedLock is cleared, so a
                        // later rental starts back at 1350.
                        BillsUpToDate();
                        changedLock = false;
                        animator.SetBool("giving", false);
                        awaitingResponse = false;
                        startedKeysCoroutine = false;
                    }
                    else
                    {
                        // Too little money ends the loop but leaves startedKeysCoroutine set, so
                        // the offer is made again only after leaving and re-entering the trigger.
                        Subtitle = "You don't have enough money! Come talk to me when you're less poor";
                        animator.SetBool("giving", false);
                        awaitingResponse = false;
                    }
                }
            }
        }

        void BillsUpToDate()
        {
            extraPrice = 0;
            kickedOut = false;
            ac.keys = true;
            billsPaid = true;
            lateBills = false;
            // Late days carry over: paying at count 9 leaves 2, so the next rent is due after 5
            // more day changes. Paying at 7 or less restarts from 0.
            if (billsDayCount > billingDay)
            {
                billsDayCount -= billingDay;
            }
            else if(billsDayCount <= billingDay)
            {
                billsDayCount = 0;
            }
            ac.InitializeOwnershipFunctions();
        }

        public void BillsOutdated(bool keepBed = false)
        {
            ac.keys = false;
            billsPaid = false;
            lateBills = false;
            // The flat is lost, so the count starts again: no lock change follows an eviction,
            // and the next keys buy a full week.
            billsDayCount = 0;
	        // keepBed goes straight to RemoveOwnershipFunctions. The sleep eviction in Update
	        // passes true; the other calls shown pass false or use the default.
	        if(!keepBed)
            {
                ac.RemoveOwnershipFunctions(false);
            }
            else if(keepBed == true)
            {
                ac.RemoveOwnershipFunctions(true);
            }
        }

        void GiveRent()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 1f) && hit.transform.name == "keysTrigger")
            {
                FsmFloat money = GlobalVariables.GetFsmFloat("PlayerMoney");
                Use = true;
                // The weekly payment charges basePrice only; extraPrice applies to buying keys.
                Interaction = "pay weekly rent, " + basePrice + "mk";
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    if (money.Value >= basePrice)
                    {
                        Subtitle = "Thank you";
                        money.Value -= basePrice;
                        BillsUpToDate();
                        animator.SetBool("giving", false);
                        awaitingResponse = false;
                        startedKeysCoroutine = false;
                    }
                    else
                    {
                        // A short payment ends the tenancy through BillsOutdated, with no
                        // surcharge or wait, and sets the player's money to 0.
                        Subtitle = "What is this? You don't have enough money! Give me back my keys and I'll also take that";
                        BillsOutdated(false);
                        money.Value = 0f;
                        animator.SetBool("giving", false);
                        awaitingResponse = false;
                    }
                }
            }
        }

        void Reset()
        {
            // StopAllCoroutines also ends any Dialogue still polling or sitting in its 5-second
            // pause.
            startedKeysCoroutine = false;
            awaitingResponse = false;
            animator.SetBool("giving", false);
            StopAllCoroutines();
        }
    }
}
