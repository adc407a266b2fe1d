/*
 * Positions a hitch clone on a vehicle and gathers the vehicle lamp objects that a coupled
 * trailer's lamps follow. The creator fills vehicle, position, hitchEnabled and the optional path
 * arrays, then calls Setup once. The lamp components added here read the lamp lists and trailer
 * back from this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TrailerHitches
{
    public class Hitch : MonoBehaviour
    {
        // REQUIRED VARIABLES
        public GameObject vehicle;
        public Vector3 position;
        public bool hitchEnabled;

        // AUTO ASSIGNED VARIABLES
        public Rigidbody rigidbody;
        public BoxCollider collider;
        public HitchInfo trailer;

        // OPTIONAL VARIABLES
        public string[] rearLightPaths;
        public string[] brakeLightPaths;

        // TRAILER VARIABLES
        public List<GameObject> rearLights;
        public List<GameObject> brakeLights;

        public void Setup()
        {
            name = "Hitch(Clone)";
            gameObject.layer = LayerMask.NameToLayer("Parts");
            // Parenting first makes localPosition an offset from the vehicle's origin, e.g. z
            // -1.956 puts the hitch just under two units behind it.
            transform.SetParent(vehicle.transform);
            transform.localPosition = position;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = Vector3.one;

            rigidbody = vehicle.GetComponent<Rigidbody>();
            collider = GetComponent<BoxCollider>();

            // Both lists begin with the hitch's own second child, so the prefab needs at least two
            // children; with null or empty paths that entry is all the list holds.
            rearLights = new List<GameObject> { transform.GetChild(1).gameObject };
            if (rearLightPaths != null && rearLightPaths.Length > 0)
                foreach (var path in rearLightPaths)
                {
                    vehicle.transform.Find(path).gameObject.AddComponent<TrailerRearLight>().hitch = this;
                    rearLights.Add(vehicle.transform.Find(path).gameObject);
                }

            brakeLights = new List<GameObject> { transform.GetChild(1).gameObject };
            if (brakeLightPaths != null && brakeLightPaths.Length > 0)
                foreach (var path in brakeLightPaths)
                {
                    GameObject brakeLight = vehicle.transform.Find(path).gameObject;

                    brakeLight.AddComponent<TrailerBrakeLight>().hitch = this;
                    brakeLights.Add(brakeLight);
                }

            // The active state is applied last, so a hidden hitch still has its lists and lamp
            // components ready for a later toggle.
            gameObject.SetActive(hitchEnabled);
        }
    }
}
