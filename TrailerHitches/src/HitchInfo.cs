/*
 * Holds a trailer's side of a coupling: its hitch, its lamp objects and material, and a detach
 * callback.
 */
using System;
using UnityEngine;

namespace TrailerHitches
{
    public class HitchInfo : MonoBehaviour
    {
        public Hitch hitch;
        public bool useLights;
        public GameObject trailerRearLight;
        public GameObject trailerBrakeLight;
        public Material trailerLight;
        public Action trailerDetach;
    }
}
