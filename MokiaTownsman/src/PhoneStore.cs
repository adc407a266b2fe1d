/*
 * Turns this object into a buyable phone on the store counter. Hovering shows the price prompt.
 * Clicking hides the phone, adds 2499 to the register's PriceTotal and fires the register's
 * PURCHASE event. Start inserts a custom action at the front of the register's Purchase state.
 * When the player pays, that action calls OrderPurchase, which activates the phone and holder,
 * removes the action again and destroys this object. The orderToPay flag links the click in Update
 * to that later callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSCLoader;
using UnityEngine;
using HutongGames.PlayMaker;

namespace MokiaTownsman
{
	public class PhoneStore : MonoBehaviour
	{
		public GameObject phone;
		public GameObject phoneHolder;
		
		private MeshRenderer renderer;
		private Collider phoneCollider;
		
		private PlayMakerFSM cashRegister;
		
		private bool orderToPay = false;
		
		private bool mouseOver = false;
		
		private FsmBool guiBuy;
		private FsmString guiInteraction;
		
		/// <summary>
		/// Wraps a delegate as a PlayMaker state action: it runs the delegate on entering the state
		/// and calls Finish at once so the action does not stay active.
		/// </summary>
		private class PhoneStoreFSM : FsmStateAction
		{
			public Action action;

			public override void OnEnter()
			{
				action();
				Finish();
			}
		}
		
		private PhoneStoreFSM phoneStoreFSM;
		
		private string purchaseText = "Mokia Townsman, 2499 mk";

		void Start()
		{
			transform.SetParent(GameObject.Find("STORE").transform.Find("LOD/ActivateStore"));
			transform.position = new Vector3(-1551.525f, 5.546319f, 1181.066f);
			transform.eulerAngles = new Vector3(0f, 90f, 0f);
			
			renderer = GetComponent<MeshRenderer>();
			phoneCollider = GetComponent<Collider>();
			
			cashRegister = GameObject.Find("STORE/StoreCashRegister/Register").GetComponent<PlayMakerFSM>();
			
			guiBuy = PlayMakerGlobals.Instance.Variables.FindFsmBool("GUIbuy");
			guiInteraction = PlayMakerGlobals.Instance.Variables.FindFsmString("GUIinteraction");
			
			var state = cashRegister.FsmStates.FirstOrDefault(s => s.Name == "Purchase");
			
			phoneStoreFSM = new PhoneStoreFSM()
			{
				action = OrderPurchase
			};
			
			// Inserted at index 0 so OrderPurchase runs before the register's own Purchase
			// actions.
			var actions = state.Actions.ToList();
			actions.Insert(0, phoneStoreFSM);
			state.Actions = actions.ToArray();
		}

		void Update()
		{
			// Hover is tested only within 2 units of the camera and only while no order is
			// pending, so once clicked the prompt does not reappear.
			if (!orderToPay && Camera.main != null && phoneCollider.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, 2f))
			{
				mouseOver = true;
				guiBuy.Value = true;
				guiInteraction.Value = purchaseText;
				
				if (Input.GetMouseButtonDown(0))
				{
					mouseOver = false;
					guiBuy.Value = false;
					guiInteraction.Value = "";
					
					orderToPay = true;
					renderer.enabled = false;
					
					var priceTotal = cashRegister.FsmVariables.GetFsmFloat("PriceTotal");
					priceTotal.Value += 2499;
					
					cashRegister.SendEvent("PURCHASE");
				}
			}
			else if (mouseOver)
			{
				mouseOver = false;
				guiBuy.Value = false;
				guiInteraction.Value = "";
			}
		}

		private void OrderPurchase()
		{
			// The Purchase state is entered for any checkout, so this flag keeps an unrelated
			// purchase from handing over the phone.
			if (orderToPay)
			{
				orderToPay = false;

				phone.SetActive(true);
				phoneHolder.SetActive(true);
				
				var state = cashRegister.FsmStates.FirstOrDefault(s => s.Name == "Purchase");
				
				var actions = state.Actions.ToList();
				actions.Remove(phoneStoreFSM);
				state.Actions = actions.ToArray();
				
				Destroy(gameObject);
			}
		}
	}
}
