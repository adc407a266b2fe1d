// Stand-in for RentApartment's bundle pridevelapartmentmod.unity3d: blank art, and prefabs with the
// children, components and field values that the mod's code looks up.
using RentApartment;
using UnityEngine;
using static StandIn.World;

namespace StandIn
{
    static class RentBundle
    {
        static GameObject Zone(string name, Vector3 size) => Prefab(name).With<BoxCollider>(c => { c.size = size; c.isTrigger = true; });

        /// <summary>A door swinging between its angles, with its sound and a doorTrigger to click.</summary>
        static GameObject Door(GameObject door, bool useYaxis, float openTarget)
        {
            door.Mesh("door").With<AudioSource>().With<NoPlaymakerDoor>(d =>
            {
                d.useYaxis = useYaxis;
                d.openTarget = openTarget;
                d.doorSound = d.GetComponent<AudioSource>();
                d.clips = new[] { Asset<AudioClip>("door_open"), Asset<AudioClip>("door_close") };
            }).Child("doorTrigger", V(0.5f, 0, 0)).Box(0.3f);
            return door;
        }

        internal static void Register() => Bundle("pridevelapartmentmod.unity3d", () =>
        {
            var kitchen = Prefab("kitchen").Mesh("kitchen");
            Door(kitchen.Child("pivot").Child("fridgeDoor"), true, 100);

            var livingRoom = Prefab("livingRoom").Mesh("livingRoom").With<AudioSource>();
            var staticMaterial = new Material("static") { mainTexture = Asset<MovieTexture>("static.ogv") };
            livingRoom.Child("oldTvKnob1", V(0.6f, -0.3f, 0)).With<AudioSource>().With<TvKnob>(k => k.staticMaterial = staticMaterial).Box(0.1f);
            livingRoom.Child("oldTvScreen").Mesh("oldTvScreen");
            livingRoom.Child("oldTvScreenFilter").Box(0.3f);
            livingRoom.Child("staticLight").With<Light>();

            var landlord = Prefab("npcLandlord").With<Animator>().Box(3, true);
            landlord.Child("bodymesh", active: false).Mesh("landlord");
            var eyepatch = landlord.Child("pirateEyepatch", V(0, 1.6f, 0.1f), false).Mesh("eyepatch");
            landlord.With<Landlord>(l => l.pirateEyepatch = eyepatch).Child("keysTrigger", V(0, 1.2f, 0.5f)).Box(0.2f);

            var box = Prefab("Cardboard Box").With<Movebox>().Box(0.6f);
            box.Child("openmesh").Mesh("box_open");
            box.Child("closedmesh", active: false).Mesh("box_closed");

            return new Object[]
            {
                Prefab("tableHall").Mesh("tableHall").Child("placeKeysTrigger", V(0, 0.4f, 0)).Box(0.3f).transform.parent.gameObject,
                Prefab("bedRoom").Mesh("bedRoom"), Prefab("bedRoom2").Mesh("bedRoom2"), Prefab("bathroom").Mesh("bathroom"),
                kitchen, livingRoom, landlord, box,
                Zone("aptCollider", V(12, 4, 12)), Zone("houseCollider", V(12, 4, 14)),
                Prefab("modemCableOut").With<MeshFilter>(f => f.mesh = Asset<Mesh>("modemCableOut")),
                Prefab("modemCableIn").With<MeshFilter>(f => f.mesh = Asset<Mesh>("modemCableIn")),
                new Material("Glass.mat"), new Material("lightsOn.mat"),
                Door(Prefab("door"), false, 90), Door(Prefab("door2"), false, 90),
            };
        });
    }
}
