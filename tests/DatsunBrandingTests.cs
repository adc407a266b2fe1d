/*
 * Checks that DatsunBranding gives the car the bundle's grille and rocker cover meshes, a texture
 * on the second material and mirrored blinkers, and that a load without the GT parts still swaps
 * the stock grille.
 */
using UnityEngine;
using Xunit;

public class DatsunBrandingTests
{
    [Fact]
    public void TheCarCarriesTheBundlesMeshesAndBlinkers()
    {
        Play.Start().Type("play");
        Assert.Equal("grille_gt.obj", Play.Find("grille gt(Clone)").GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("grille1.obj", Play.Find("grille(Clone)/mesh").GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("Valve.obj", Play.Find("rocker cover gt(Clone)").GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("ATLAS_MOTORPARTS 1.png", Play.Find("grille gt(Clone)").GetComponent<Renderer>().materials[1].mainTexture.name);
        Assert.Equal(0.315f, Play.Find("Indicators/Right/Blinker 1(Clone)").transform.localPosition.x);
        Assert.Equal(-0.315f, Play.Find("Indicators/Left/Blinker(Clone)").transform.localPosition.x);

        // A save with no GT parts bought: the stock grille is still swapped.
        Play.Start().Type("play", "set \"grille gt(Clone)\" off", "set \"rocker cover gt(Clone)\" off");
        // The stock grille mesh is cleared, so the direct OnLoad on a new instance must set it
        // again for the check to pass.
        Play.Find("grille(Clone)/mesh").GetComponent<MeshFilter>().mesh = null;
        new DatsunBranding.DatsunBranding().OnLoad();
        Assert.Equal("grille1.obj", Play.Find("grille(Clone)/mesh").GetComponent<MeshFilter>().mesh.name);
    }
}
