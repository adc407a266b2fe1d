// Stand-in for DatsunBranding's part of the game world: the Satsuma's indicators and the stock
// parts whose meshes it swaps, and its placeholder bundle emblems.unity3d (blank art).
using System.Linq;
using UnityEngine;
using static StandIn.World;

namespace StandIn
{
    static class DatsunWorld
    {
        internal static void Register() => Bundle("emblems.unity3d", () =>
            new[] { "grille.obj", "grille1.obj", "grille_gt.obj", "bootlid_emblem.obj", "Valve.obj", "Console.obj", "fl.obj", "fr.obj", "rl.obj", "rr.obj" }.Select(Asset<Mesh>)
            .Concat<Object>(new[] { "ATLAS_MOTORPARTS.png", "ATLAS_MOTORPARTS 1.png" }.Select(Asset<Texture2D>))
            .Concat(new[] { Prefab("Blinker").Mesh("blinker"), Prefab("Blinker 1").Mesh("blinker") }));

        internal static void Build()
        {
            var satsuma = Node("SATSUMA(557kg, 248)", V(20, 0, 0)).With<Rigidbody>();
            Node("SATSUMA(557kg, 248)/Electricity/PowerON/Indicators/Left", V(19.3f, 0.5f, 1.8f));
            Node("SATSUMA(557kg, 248)/Electricity/PowerON/Indicators/Right", V(20.7f, 0.5f, 1.8f));
            satsuma.Child("grille gt(Clone)").With<MeshFilter>(f => f.mesh = Asset<Mesh>("grille_gt_stock")).Mesh("grille_gt", "grille_gt_chrome");
            satsuma.Child("bootlid_emblem").With<MeshFilter>(f => f.mesh = Asset<Mesh>("bootlid_emblem_stock"));
            satsuma.Child("grille(Clone)").With<MeshFilter>(f => f.mesh = Asset<Mesh>("grille_stock")).Mesh("grille")
                .Child("mesh").With<MeshFilter>(f => f.mesh = Asset<Mesh>("grille_mesh_stock")).Mesh("grille_mesh", "grille_mesh_chrome");
            satsuma.Child("rocker cover gt(Clone)").With<MeshFilter>(f => f.mesh = Asset<Mesh>("rocker_cover_stock"));
        }
    }
}
