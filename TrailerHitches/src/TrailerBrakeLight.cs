/*
 * Added by Hitch.Setup to each vehicle brake lamp, it switches the coupled trailer's brake lamp
 * along with it.
 */
using System.Linq;
using UnityEngine;

namespace TrailerHitches
{
    public class TrailerBrakeLight : MonoBehaviour
    {
        public Hitch hitch;

        private void OnEnable()
        {
            // Acts only for a lamp-using trailer whose hitch points back at this same hitch.
            if (hitch.trailer != null && hitch.trailer.useLights && hitch.trailer.hitch == hitch)
            {
                hitch.trailer.trailerBrakeLight.SetActive(true);
                hitch.trailer.trailerLight.SetFloat("_Intensity", 1f);
            }
        }

        private void OnDisable()
        {
            if (hitch.trailer != null && hitch.trailer.useLights && hitch.trailer.hitch == hitch)
            {
                // Goes dark only once no brake lamp of the hitch is active; the shared material
                // dims only if the rear lamp is off too.
                var active_brakeLights = hitch.brakeLights.Where(light => light.activeInHierarchy);
                if (active_brakeLights.Count() == 0)
                {
                    hitch.trailer.trailerBrakeLight.SetActive(false);
                    if (hitch.trailer.trailerRearLight.activeInHierarchy == false)
                        hitch.trailer.trailerLight.SetFloat("_Intensity", 0f);
                }
            }
        }
    }
}
