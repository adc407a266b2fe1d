/*
 * Tests for the trailer hitches mod, driven through typed console commands on a started game. Each
 * vehicle gets a child hitch object at load. Settings checkboxes named BoxN turn single hitches on
 * or off, move the Ferndale plates with them and, for the pickup mod, change the tailgate hinge
 * limit. Coupling a trailer disables the collider under the hitch, and switching that vehicle's
 * hitch off uncouples it. The trailer's rear and brake lights follow the coupled vehicle's lamps,
 * with one intensity value shared by both.
 */
using TrailerHitches;
using UnityEngine;
using Xunit;

public class TrailerHitchesTests
{
    /// <summary>
    /// Lamps opens a quoted lamp path under the Satsuma's powered electrics, and each use appends
    /// the rest of the path and the closing quote to form a set command.
    /// </summary>
    const string Satsuma = "SATSUMA(557kg, 248)", Lamps = "\"SATSUMA(557kg, 248)/Electricity/PowerON/";

    static GameObject HitchOf(string vehicle) => Play.Find(vehicle + "/Hitch(Clone)");
    /// <summary>
    /// The plate's local x is 0.6 while the Ferndale hitch is on and 0 when it is off.
    /// </summary>
    static float PlateX(string vehicle) => Play.Find(vehicle + "/RegPlateGen").transform.localPosition.x;
    /// <summary>
    /// HitchInfo on the trailer holds the hitch it is coupled to, along with its light objects and
    /// light material.
    /// </summary>
    static HitchInfo Trailer => Play.Get<HitchInfo>("TRAILER");

    [Fact]
    public void EachVehicleGetsItsHitchAtLoad()
    {
        var game = Play.Start();
        game.Type("play");
        Assert.Equal(-1.956f, HitchOf(Satsuma).transform.localPosition.z);
        foreach (var vehicle in new[] { Satsuma, "HAYOSIKO(1500kg, 250)", "RCO_RUSCKO12(270)", "FERNDALE(1630kg)" }) Assert.True(HitchOf(vehicle).activeSelf);
        // The Jonnez hitch is built but stays inactive, matching its Box8 checkbox, which starts
        // off.
        Assert.False(HitchOf("JONNEZ ES(Clone)").activeSelf);
        Assert.Equal(-0.76f, HitchOf("JONNEZ ES(Clone)").transform.localPosition.z);
        Assert.Equal(0.6f, PlateX("FERNDALE(1630kg)"));
        string settings = game.Type("setting TrailerHitches");
        Assert.Contains("Toggle Vehicle Hitches", settings);
        Assert.Contains("[Box8] Toggle Jonnez Hitch. off", settings);
        // The mod vehicle group appears only when one of those vehicle mods is loaded.
        Assert.DoesNotContain("Toggle Mod Vehicle Hitches", settings);
    }

    [Fact]
    public void ACheckboxTogglesItsHitchAndUncouplesTheTrailer()
    {
        var game = Play.Start();
        game.Type("play");
        // Box4 is the Ferndale checkbox, and turning it off reports the change, hides the hitch
        // and moves the plate back to x 0.
        Assert.Contains("Trailer Hitches: Ferndale Hitch DISABLED.", game.Type("setting TrailerHitches Box4 off"));
        Assert.False(HitchOf("FERNDALE(1630kg)").activeSelf);
        Assert.Equal(0, PlateX("FERNDALE(1630kg)"));
        game.Type("setting TrailerHitches Box4 on", "setting TrailerHitches Box8 on");
        Assert.True(HitchOf("FERNDALE(1630kg)").activeSelf);
        Assert.Equal(0.6f, PlateX("FERNDALE(1630kg)"));
        Assert.True(HitchOf("JONNEZ ES(Clone)").activeSelf);
        game.Type("setting TrailerHitches Box8 off", $"couple \"{Satsuma}\"");
        // Coupling to the Satsuma disables the box collider on the hitch's first child.
        Assert.False(HitchOf(Satsuma).transform.GetChild(0).GetComponent<BoxCollider>().enabled);
        game.Type("setting TrailerHitches Box1 off");
        // Turning the Satsuma's Box1 off while coupled uncouples the trailer, which clears its
        // hitch and enables the collider again.
        Assert.Null(Trailer.hitch);
        Assert.True(HitchOf(Satsuma).transform.GetChild(0).GetComponent<BoxCollider>().enabled);
        game.Type("setting TrailerHitches Box1 on");
    }

    [Fact]
    public void TheModVehiclesGetHitchesWhenTheirModsAreLoaded()
    {
        // Loading the three vehicle mods adds their hitches and the Box5 to Box7 checkboxes.
        var game = Play.Start(true, "SecondFerndale", "GAZ24", "TangerinePickup");
        game.Type("play");
        string settings = game.Type("setting TrailerHitches");
        Assert.Contains("Toggle Mod Vehicle Hitches", settings);
        foreach (var box in new[] { "[Box5]", "[Box6]", "[Box7]" }) Assert.Contains(box, settings);
        foreach (var vehicle in new[] { "SECONDFERNDALE(1630kg)", "GAZ24(1420kg)", "TangerinePickup(Clone)" }) Assert.True(HitchOf(vehicle).activeSelf);
        Assert.Equal(0.6f, PlateX("SECONDFERNDALE(1630kg)"));
        var tailgate = Play.Get<HingeJoint>("TangerinePickup(Clone)/Doors/Tailgate");
        // Box7 belongs to the pickup, whose tailgate opens to -75 with the hitch on and to -130
        // with it off.
        Assert.Equal(-75, tailgate.limits.min);
        game.Type("setting TrailerHitches Box7 off");
        Assert.Equal(-130, tailgate.limits.min);
        game.Type("setting TrailerHitches Box7 on");
    }

    [Fact]
    public void TheTrailersRearLightFollowsTheVehiclesLamps()
    {
        var game = Play.Start();
        // One rear lamp is enough to turn the trailer's rear light on at intensity 1.
        game.Type("play", $"couple \"{Satsuma}\"", $"set {Lamps}RearLights/RearLeft\" on");
        Assert.True(Trailer.trailerRearLight.activeSelf);
        Assert.Equal(1, Trailer.trailerLight.GetFloat("_Intensity"));
        // The rear light stays on while either side is lit, and goes off with intensity 0 only
        // once both sides are off.
        game.Type($"set {Lamps}RearLights/RearRight\" on", $"set {Lamps}RearLights/RearLeft\" off");
        Assert.True(Trailer.trailerRearLight.activeSelf);
        game.Type($"set {Lamps}RearLights/RearRight\" off");
        Assert.False(Trailer.trailerRearLight.activeSelf);
        Assert.Equal(0, Trailer.trailerLight.GetFloat("_Intensity"));
        game.Type($"set {Lamps}RearAuxLightsLeft/BrakeLeft\" on");
        Assert.True(Trailer.trailerBrakeLight.activeSelf);
        game.Type($"set {Lamps}RearAuxLightsLeft/BrakeLeft\" off");
        Assert.False(Trailer.trailerBrakeLight.activeSelf);
    }

    [Fact]
    public void TheSharedIntensityWaitsForBothLightsAndOtherVehiclesAreIgnored()
    {
        var game = Play.Start();
        game.Type("play", $"couple \"{Satsuma}\"", $"set {Lamps}RearLights/RearLeft\" on", $"set {Lamps}RearAuxLightsRight/BrakeRight\" on");
        // With the brake light still on, the shared intensity stays at 1 after the rear lamp goes
        // off, and it drops to 0 only once the brake is off too.
        game.Type($"set {Lamps}RearLights/RearLeft\" off");
        Assert.False(Trailer.trailerRearLight.activeSelf);
        Assert.Equal(1, Trailer.trailerLight.GetFloat("_Intensity"));
        game.Type($"set {Lamps}RearAuxLightsRight/BrakeRight\" off");
        Assert.Equal(0, Trailer.trailerLight.GetFloat("_Intensity"));

        // Lamps on the Ferndale, which is not coupled, leave the trailer lights untouched.
        game.Type("set \"FERNDALE(1630kg)/LOD/Electricity/PowerON/Brake\" on", "set \"FERNDALE(1630kg)/LOD/Electricity/PowerON/Driving/BeamsLong\" on");
        Assert.False(Trailer.trailerBrakeLight.activeSelf);
        Assert.False(Trailer.trailerRearLight.activeSelf);
    }
}
