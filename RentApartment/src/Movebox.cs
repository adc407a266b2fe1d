/*
 * Tracks a moving box that carries the objects between the apartment and the home. While it sits
 * in the apartment or house trigger zone, it sets flags for where it is and whether it can be
 * packed. It also picks the prompt: retrieve when full, pack up when empty and the objects are at
 * that place, and nothing otherwise. Box and Unbox switch between the closed and open meshes and
 * keep hasStuff in step.
 */
using MSCLoader;
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using rand = UnityEngine.Random;

namespace RentApartment
{
    class Movebox : MonoBehaviour
    {
        public ApartmentController ac;
        /// <summary>
        /// inPlaceApt and inPlaceHome say which zone the box is in, inPlaceBox is set only when the
        /// box is empty there, and hasStuff marks a packed box.
        /// </summary>
        public bool inPlaceApt, inPlaceHome, inPlaceBox, hasStuff;
        public string interactionText;
        GameObject openBox, closedBox;

        void Start()
        {
            openBox = transform.Find("openmesh").gameObject;
            closedBox = transform.Find("closedmesh").gameObject;
        }

        void OnTriggerStay(Collider other)
        {
            if (other.gameObject.name == "aptCollider(Clone)")
            {
                if(hasStuff)
                {
                    inPlaceHome = false;
                    inPlaceBox = false;
                    inPlaceApt = true;
                    interactionText = "retrieve objects";
                }
                else if(!hasStuff)
                {
                    inPlaceHome = false;
                    inPlaceApt = true;
                    inPlaceBox = true;
                    // An empty box in the apartment offers packing only when objectsInApartment is
                    // true; the house branch below uses the opposite test.
                    if (ac.objectsInApartment)
                    {
                        interactionText = "pack up objects";
                    }
                    else
                    {
                        interactionText = "";
                    }
                }
            }
            else if (other.gameObject.name == "houseCollider(Clone)")
            {
                if (hasStuff)
                {
                    inPlaceApt = false;
                    inPlaceBox = false;
                    inPlaceHome = true;
                    interactionText = "retrieve objects";
                }
                else if (!hasStuff)
                {
                    inPlaceApt = false;
                    inPlaceHome = true;
                    inPlaceBox = true;
                    if (!ac.objectsInApartment)
                    {
                        interactionText = "pack up objects";
                    }
                    else
                    {
                        interactionText = "";
                    }
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            // Any collider leaving clears all three place flags, not only the two zones.
            inPlaceApt = inPlaceHome = inPlaceBox = false;
        }

        public void Box()
        {
            hasStuff = true;
            openBox.SetActive(false);
            closedBox.SetActive(true);
        }

        public void Unbox()
        {
            hasStuff = false;
            closedBox.SetActive(false);
            openBox.SetActive(true);
        }
    }
}
