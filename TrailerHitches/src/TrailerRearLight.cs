/*
 * Added by Hitch.Setup to each vehicle rear lamp, it turns the coupled trailer's rear lamp on and
 * off with it.
 */
using System.Linq;
using UnityEngine;

namespace TrailerHitches
{
    public class TrailerRearLight : MonoBehaviour
    {
        public Hitch hitch;

        private void OnEnable()
        {
            // Only a lamp-using trailer whose hitch points back at this hitch is affected.
            if (hitch.trailer != null && hitch.trailer.useLights && hitch.trailer.hitch == hitch)
            {
                hitch.trailer.trailerRearLight.SetActive(true);
                hitch.trailer.trailerLight.SetFloat("_Intensity", 1f);
            }
        }

        private void OnDisable()
        {
            if (hitch.trailer != null && hitch.trailer.useLights && hitch.trailer.hitch == hitch)
            {
                // The trailer rear lamp stays lit while any rear lamp of the hitch is active;
                // intensity drops to 0 only when the brake lamp is off too.
                var active_rearLights = hitch.rearLights.Where(light => light.activeInHierarchy);
                if (active_rearLights.Count() == 0)
                {
                    hitch.trailer.trailerRearLight.SetActive(false);
                    if (hitch.trailer.trailerBrakeLight.activeInHierarchy == false)
                        hitch.trailer.trailerLight.SetFloat("_Intensity", 0f);
                }
            }
        }
    }
}
