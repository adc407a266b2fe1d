using UnityEngine;

namespace DatsunBranding
{
    public partial class DatsunBranding
    {
        /// <summary>The copies of the blinker prefabs that OnLoad puts under the Satsuma's indicators.</summary>
        public GameObject BlinkerL, BlinkerR;
    }
}
