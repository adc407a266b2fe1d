/*
 * Reskins the car in the loaded scene with replacement parts from an asset bundle in the mod's
 * assets folder. It swaps meshes on the grilles, bootlid emblem and GT rocker cover, and
 * retextures grille materials with an atlas texture. It also places two blinker instances under
 * the indicator lights. The GT grille and GT rocker cover are changed only when found.
 */
using System;
using MSCLoader;
using UnityEngine;

namespace DatsunBranding
{
    public partial class DatsunBranding : Mod
    {
        public override string ID => "DatsunBranding"; //Your mod ID (unique)
        public override string Name => "DatsunBranding"; //You mod name
        public override string Author => "CallaTro"; //Your Username
        public override string Version => "1.2"; //Version
        /// <summary>
        /// Lets LoadAssets.LoadBundle below read emblems.unity3d from this mod's assets folder.
        /// </summary>
        public override bool UseAssetsFolder => true;

        public override void OnLoad()
        {

            // load the asset bundle
            var bundle = LoadAssets.LoadBundle(this, "emblems.unity3d");

            // load the mesh asset from the bundle
            Mesh grilleMesh = bundle.LoadAsset<Mesh>("grille.obj");
            Mesh grille1Mesh = bundle.LoadAsset<Mesh>("grille1.obj");
            Mesh grilleGtMesh = bundle.LoadAsset<Mesh>("grille_gt.obj");
            Mesh bootlidEmblemMesh = bundle.LoadAsset<Mesh>("bootlid_emblem.obj");
            Mesh valveCoverMesh = bundle.LoadAsset<Mesh>("Valve.obj");
            Mesh consoleMesh = bundle.LoadAsset<Mesh>("Console.obj");
            Mesh flMesh = bundle.LoadAsset<Mesh>("fl.obj");
            Mesh frMesh = bundle.LoadAsset<Mesh>("fr.obj");
            Mesh rlMesh = bundle.LoadAsset<Mesh>("rl.obj");
            Mesh rrMesh = bundle.LoadAsset<Mesh>("rr.obj");
            GameObject blinkerLPrefab = bundle.LoadAsset<GameObject>("Blinker.prefab");
            GameObject blinkerRPrefab = bundle.LoadAsset<GameObject>("Blinker 1.prefab");
            Texture motorPartsAtlas = bundle.LoadAsset<Texture2D>("ATLAS_MOTORPARTS.png");
            Texture motorPartsAtlas1 = bundle.LoadAsset<Texture2D>("ATLAS_MOTORPARTS 1.png");
            // Unload(false) frees the bundle but keeps the assets already loaded from it, so the
            // meshes, prefabs and textures above stay usable.
            bundle.Unload(false);
            // The instances are stored in BlinkerL and BlinkerR so they can be parented and
            // positioned below.
            BlinkerL = UnityEngine.Object.Instantiate(blinkerLPrefab);
            BlinkerR = UnityEngine.Object.Instantiate(blinkerRPrefab);
            // GameObject.Find only sees active objects. The GT parts are in the scene only once
            // bought, so they are swapped only when found.
            GameObject grilleGt = GameObject.Find("grille gt(Clone)");
            if (grilleGt != null) grilleGt.transform.GetComponent<MeshFilter>().mesh = grilleGtMesh;
            GameObject.Find("bootlid_emblem").transform.GetComponent<MeshFilter>().mesh = bootlidEmblemMesh;
            GameObject.Find("grille(Clone)").transform.GetComponent<Renderer>().material.SetTexture("_MainTex", motorPartsAtlas1);
            // SetParent keeps the world position, so the next line's localPosition is what places
            // the blinker relative to the Left indicator.
            BlinkerL.transform.SetParent(GameObject.Find("SATSUMA(557kg, 248)/Electricity/PowerON/Indicators").transform.FindChild("Left"));
            BlinkerL.transform.localPosition = new Vector3(-0.315f, 0.15f, 1.725f);
            // Mirrors the left blinker: x is +0.315 here against -0.315 on the left, with the same
            // y and z.
            BlinkerR.transform.SetParent(GameObject.Find("SATSUMA(557kg, 248)/Electricity/PowerON/Indicators").transform.FindChild("Right"));
            BlinkerR.transform.localPosition = new Vector3(0.315f, 0.15f, 1.725f);
            // Only material slot 1 of the GT grille gets the atlas. Renderer.materials gives this
            // renderer its own material copies, so other objects sharing the material are
            // untouched.
            if (grilleGt != null) grilleGt.transform.GetComponent<Renderer>().materials[1].SetTexture("_MainTex", motorPartsAtlas1);
            GameObject rockerCoverGt = GameObject.Find("rocker cover gt(Clone)");
            if (rockerCoverGt != null) rockerCoverGt.transform.GetComponent<MeshFilter>().mesh = valveCoverMesh;
            GameObject.Find("grille(Clone)").transform.GetComponent<MeshFilter>().mesh = grilleMesh;
            // The grille's child "mesh" gets its own mesh and its own atlas on material slot 1,
            // apart from the parent grille.
            GameObject.Find("grille(Clone)/mesh").transform.GetComponent<MeshFilter>().mesh = grille1Mesh;
            GameObject.Find("grille(Clone)/mesh").transform.GetComponent<Renderer>().materials[1].SetTexture("_MainTex", motorPartsAtlas1);

        }
    }
}
