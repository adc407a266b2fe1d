/*
 * Keeps invisible copies of the room prefabs from the main menu until the game has loaded. Awake
 * keeps the holder alive across the scene change, beforeLoad places each prefab at a fixed pose
 * under it, and afterLoad destroys the holder together with those copies.
 */
using MSCLoader;
using UnityEngine;

namespace RentApartment
    {
    class PlaceholderObjects : MonoBehaviour
    {
        public GameObject table;
        public GameObject kitchen;
        public GameObject bedroom;
        public GameObject bedroom2;
        public GameObject livingroom;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Each field changes from the prefab to its instance, so call this once, after the fields
        /// are filled from the asset bundle.
        /// </summary>
        public void beforeLoad() 
        {
            table = PrefabInstantiate(table, new Vector3(-1285.19f, 0.56f, 1080.28f), new Vector3(0, 31, 0));
            kitchen = PrefabInstantiate(kitchen, new Vector3(-1287.76f, 1.37f, 1080.1f), new Vector3(0, 300, 0));
            bedroom = PrefabInstantiate(bedroom, new Vector3(-1281.9f, 0.3f, 1079.96f), new Vector3(0, 30, 0));
            bedroom2 = PrefabInstantiate(bedroom2, new Vector3(-1286.48f, 0.3f, 1081.28f), new Vector3(0, 31, 0));
            livingroom = PrefabInstantiate(livingroom, new Vector3(-1285.4f, 1, 1074.515f), new Vector3(0, 120, 0));
        }

        public void afterLoad()
        {
            Destroy(gameObject);
        }

        GameObject PrefabInstantiate(GameObject prefab, Vector3 position, Vector3 rotation)
        {
            prefab = Instantiate<GameObject>(prefab);
            prefab.transform.localPosition = position;
            prefab.transform.localEulerAngles = rotation;
            // The pose is set before parenting, and SetParent keeps the world pose by default.
            prefab.transform.SetParent(transform);
            if (prefab.GetComponent<MeshRenderer>() != null) { prefab.GetComponent<MeshRenderer>().enabled = false; }
            // GetComponentsInChildren includes the root, so every renderer is disabled and the
            // copies are never drawn.
            foreach (MeshRenderer rend in prefab.GetComponentsInChildren<MeshRenderer>()) 
                { rend.enabled = false; }
            return prefab;
        }
    }
}
