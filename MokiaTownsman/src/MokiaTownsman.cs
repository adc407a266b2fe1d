/*
 * Builds the phone and its holder from the mod's asset bundle on load, places them and shows or
 * hides them from the save file, and on save writes their world pose back. Whether the phone was
 * bought round-trips only through the phone's active state. OnSave reuses the saveData that OnLoad
 * read, so OnLoad must run first.
 */
using MSCLoader;
using UnityEngine;

namespace MokiaTownsman
{
	/// <summary>
	/// Makes the phone and its holder where the save left them, and the shop item on the store
	/// counter while the phone is not bought yet.
	/// </summary>
	public class MokiaTownsman : Mod
	{
		public override string ID => "MokiaTownsman";
		public override string Name => "Mokia Townsman";
		public override string Author => "unknown";
		public override string Version => "1.0";
		public override bool UseAssetsFolder => true;

		private SaveData saveData;
		private GameObject phone;
		private GameObject phoneHolder;

		public override void OnLoad()
		{
			var bundle = LoadAssets.LoadBundle(this, "mokiatownsman.unity3d");
			GameObject phonePrefab = bundle.LoadAsset<GameObject>("phone.prefab");
			phone = UnityEngine.Object.Instantiate(phonePrefab);
			phoneHolder = UnityEngine.Object.Instantiate(bundle.LoadAsset<GameObject>("phoneHolder.prefab"));

			saveData = SaveUtility.ReadFile<SaveData>();
			phone.transform.position = saveData.PhonePosition;
			phone.transform.eulerAngles = saveData.PhoneRotation;
			phoneHolder.transform.position = saveData.HolderPosition;
			phoneHolder.transform.eulerAngles = saveData.HolderRotation;
			phone.SetActive(saveData.PhonePurchased);
			phoneHolder.SetActive(saveData.PhonePurchased);

			if (!saveData.PhonePurchased)
			{
				// A second copy of the phone prefab carries PhoneStore, which is handed the hidden
				// phone and holder to act on.
				PhoneStore phoneStore = UnityEngine.Object.Instantiate(phonePrefab).AddComponent<PhoneStore>();
				phoneStore.phone = phone;
				phoneStore.phoneHolder = phoneHolder;
			}
			// Unload(false) frees the bundle but keeps the instances already made from its
			// prefabs.
			bundle.Unload(false);
		}

		public override void OnSave()
		{
			saveData.PhonePosition = phone.transform.position;
			saveData.PhoneRotation = phone.transform.eulerAngles;
			saveData.HolderPosition = phoneHolder.transform.position;
			saveData.HolderRotation = phoneHolder.transform.eulerAngles;
			saveData.PhonePurchased = phone.activeSelf;
			SaveUtility.WriteFile(saveData);
		}
	}
}
