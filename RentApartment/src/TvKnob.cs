/*
 * Drives an old TV's channel knob with the mouse scroll wheel and keeps the picture in step with
 * the knob angle. Initialize must run first: it caches the screen renderer, sounds, light and
 * static texture, hands the screen object to the PlayMaker switch FSM and finds the rally cars.
 * Each scroll step turns the knob 10 degrees within 0 to -230. Angles from -170 to -140 start
 * TurnOn, which lets the FSM show the picture, while other non-zero angles cut the FSM and show
 * looping static instead. On rally day a tuned-away knob also starts ForceRally.
 */
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;

namespace RentApartment {
    class TvKnob : MonoBehaviour {

        public PlayMakerFSM switchFSM;
        public Material staticMaterial;

        MeshRenderer screenMeshRenderer;
        AudioSource staticSound, knobSound;
        Light staticLight;
        float rotX;
        bool turnOnRunning, spawningRallyCars;

        MovieTexture staticTexture;

        Transform rally, rallyCars;

        public void Initialize() {
            transform.localEulerAngles = new Vector3(rotX, 0, 0);
            staticSound = transform.parent.GetComponent<AudioSource>();
            knobSound = GetComponent<AudioSource>();
            GameObject tvScreen = transform.parent.Find("oldTvScreen").gameObject;
            switchFSM.Fsm.GetFsmGameObject("Screen").Value = tvScreen;
            screenMeshRenderer = tvScreen.GetComponent<MeshRenderer>();
            staticLight = transform.parent.GetComponentInChildren<Light>();
            staticTexture = staticMaterial.mainTexture as MovieTexture;
            staticTexture.loop = true;
            staticLight.enabled = false;
            // The TV begins with the switch FSM cut off and the static light dark.
            switchFSM.SendEvent("ELEC_CUTOFF");

            rally = GameObject.Find("RALLY").transform;
            rallyCars = rally.Find("RallyCars");
        }

        public void Rotate() {
            if(Input.GetAxis("Mouse ScrollWheel") > 0f) { //Forward
                rotX -= 10;
                UpdateRotation();
            }
            if(Input.GetAxis("Mouse ScrollWheel") < 0f) { //Backwards
                rotX += 10;
                UpdateRotation();
            }
        }

        void UpdateRotation() {
            knobSound.Play();
            // Clamping after the step keeps the knob between -230 and 0, so scrolling past either
            // end just replays the click.
            rotX = Mathf.Clamp(rotX, -230, 0);
            transform.localEulerAngles = new Vector3(rotX, 0, 0);
            if(rotX < 0) {
                // For example, fourteen forward steps from 0 give -140, which falls through to
                // TurnOn, and one step back to -130 returns to static.
                if(rotX > -140 || rotX < -170) {
                    switchFSM.SendEvent("ELEC_CUTOFF");
                    Static(true);
                    if(FsmVariables.GlobalVariables.GetFsmBool("RallyDay").Value && !spawningRallyCars) {
                        StartCoroutine(ForceRally());
                        // The flag stops further knob turns from starting a second ForceRally
                        // while one is running.
                        spawningRallyCars = true;
                    }
                }
                else if((rotX < -140 || rotX > -170) && !turnOnRunning) {
                    StartCoroutine(TurnOn());
                    turnOnRunning = true;
                }
            }
            else if(rotX == 0) {
                // At 0 the TV is off: the FSM is cut and static stops.
                switchFSM.SendEvent("ELEC_CUTOFF");
                Static(false);
            }
        }

        IEnumerator ForceRally() {
            while(FsmVariables.GlobalVariables.GetFsmBool("RallyDay").Value) {
                foreach(Transform c in rallyCars) {
                    // Shifts each car by +150 on x and -150 on y, one car every 60 seconds, and
                    // repeats while it is rally day.
                    c.localPosition = new Vector3(c.localPosition.x + 150, c.localPosition.y - 150, c.localPosition.z);
                    yield return new WaitForSeconds(60);
                }
                yield return null;
            }
            spawningRallyCars = false;
        }

        IEnumerator TurnOn() {
            Static(false);
            switchFSM.SendEvent("GLOBALEVENT");
            yield return null;
            // Waits one frame after GLOBALEVENT, then raises the FSM's Open flag. turnOnRunning
            // stays set until the FSM clears that flag, so no second TurnOn can start in the
            // meantime.
            switchFSM.Fsm.GetFsmBool("Open").Value = true;
            while(switchFSM.Fsm.GetFsmBool("Open").Value) {
                yield return null;
            }
            turnOnRunning = false;
        }

        void Static(bool on) {
            if(on) {
                screenMeshRenderer.material = staticMaterial;
                staticTexture.Play();
                staticLight.enabled = true;
                if(!staticSound.isPlaying) {
                    staticSound.Play();
                }
            }
            else {
                staticLight.enabled = false;
                // Pausing rather than stopping lets the static resume from the same point next
                // time.
                staticTexture.Pause();
                staticSound.Pause();
            }
        }
    }
}
