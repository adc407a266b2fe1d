/*
 * Rotates a door's parent transform between a closed and an open angle about the local z axis, or
 * the y axis when useYaxis is set, without a PlayMaker state machine. Open and Close pick the
 * target rotation, play a sound and start the ChangePosition coroutine, which turns the parent a
 * little each frame. The shared doorMoving flag makes both calls do nothing until that coroutine
 * reaches its target.
 */
using System.Collections;
using UnityEngine;
namespace RentApartment {
    class NoPlaymakerDoor : MonoBehaviour {

        public bool useYaxis;
        public bool open;
        public float rate = 60;
        public float openTarget;
        public float closedTarget;
        Quaternion targetRot;
        public AudioSource doorSound;
        public AudioClip[] clips;

        bool doorMoving;

        void Start() {
            if(!useYaxis) {
                targetRot = Quaternion.Euler(new Vector3(0, 0, closedTarget));
            }
            else {
                targetRot = Quaternion.Euler(new Vector3(0, closedTarget, 0));
            }

            // The door starts shut: the parent snaps straight to the closed angle with no
            // animation or sound.
            transform.parent.localRotation = targetRot;

            open = false;
            doorMoving = false;

            // Detaches the grandparent so that it sits at the scene root and no longer follows the
            // transform that held it.
            transform.parent.parent.SetParent(null);
        }

        void OnEnable() { //For savegame loading
            // Deactivating the object stops its coroutines, so without this reset a move cut short
            // would leave doorMoving true and lock the door.
            doorMoving = false;
        }

        public void Open() {
            if(!doorMoving) {
                doorSound.clip = clips[0];
                doorSound.Play();
                if(!useYaxis) {
                    targetRot = Quaternion.Euler(new Vector3(0, 0, openTarget));
                }
                else {
                    targetRot = Quaternion.Euler(new Vector3(0, openTarget, 0));
                }
                // Set before the start, since a door already at its target ends the move at once.
                doorMoving = true;
                StartCoroutine(ChangePosition());
                // open records the requested state at once, while the door is still turning.
                open = true;
            }
        }

        public void Close() {
            if(!doorMoving) {
                doorSound.clip = clips[1];
                doorSound.Play();
                if(!useYaxis) {
                    targetRot = Quaternion.Euler(new Vector3(0, 0, closedTarget));
                }
                else {
                    targetRot = Quaternion.Euler(new Vector3(0, closedTarget, 0));
                }
                doorMoving = true;
                StartCoroutine(ChangePosition());
                open = false;
            }
        }

        IEnumerator ChangePosition() {
            while(transform.parent.localRotation != targetRot) {
                // Turns at most rate degrees per second, so with rate 60 a 90 degree swing takes
                // 1.5 seconds. RotateTowards lands exactly on the target on the last step, which
                // lets the inequality check end the loop.
                transform.parent.localRotation = Quaternion.RotateTowards(transform.parent.localRotation, targetRot, Time.deltaTime * rate);
                yield return null;
            }
            doorMoving = false;
            yield break;
        }
    }
}
