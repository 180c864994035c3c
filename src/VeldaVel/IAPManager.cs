/*
 * Wraps Unity IAP for five consumable gem products. Start registers each product with its
 * per-store IDs and starts initialization, with this component as the store listener;
 * OnInitialized then stores the controller. Until that happens, PurchaseProduct fails at once
 * through the given failure callback. PurchaseProduct keeps one pair of callbacks in shared
 * fields, lowercases the VirtualGood name into a product ID and starts the purchase.
 * ProcessPurchase or OnPurchaseFailed then calls the matching callback and clears it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Wellador;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaVel
{
	public class IAPManager : MonoBehaviour, IStoreListener
	{
		private IStoreController controller;
		private IExtensionProvider extensions;

		public UnityAction<string> onPurchaseSuccessful;
        public UnityAction<string> onPurchaseFailed;

		public IAPManager() {

		}

		/// <summary>
		/// Only one pair of callbacks is held at a time, so a second call before the first resolves
		/// replaces them. The enum name is lowercased, so a name such as GEMS_50 maps to the
		/// registered ID gems_50.
		/// </summary>
		public void PurchaseProduct(VirtualGood virtualGoodId, UnityAction<string> onPurchaseSuccessful, UnityAction<string> onPurchaseFailed) {
			if(controller == null) {
				string error = "IAP Manager not initialized.";
				DebugOverlay.Log(error);
				// Reached when Start has not run yet or initialization has not finished or has
				// failed; the stored callbacks are left as they were.
				onPurchaseFailed(error);
				return;
			}

			this.onPurchaseSuccessful = onPurchaseSuccessful;
			this.onPurchaseFailed = onPurchaseFailed;

			string idToPurchase = virtualGoodId.ToString().ToLower();
			DebugOverlay.Log("Attempting to purchase "+idToPurchase);
			controller.InitiatePurchase(idToPurchase);
		}

		/// <summary>
		/// Requires OnInitialized to have run, since controller is null until then; the ID is built
		/// by the same lowercasing as PurchaseProduct.
		/// </summary>
		public Product GetProduct(VirtualGood virtualGoodId) {
			var products = controller.products;
			string idToFetch = virtualGoodId.ToString().ToLower();
			return products.WithID(idToFetch);
		}

        private void Start() {
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			// The first argument is the ID used in code and in PurchaseProduct; Google Play uses
			// that same ID, while the Apple App Store gets its own longer ID.
			builder.AddProduct("gems_10", ProductType.Consumable, new IDs() {
				{ "gems_10", GooglePlay.Name },
				{ "com.vellefen.veldaveljourneys.gems_10", AppleAppStore.Name }
			});

			builder.AddProduct("gems_50", ProductType.Consumable, new IDs() {
				{ "gems_50", GooglePlay.Name },
				{ "com.vellefen.veldaveljourneys.gems_50", AppleAppStore.Name }
			});

			builder.AddProduct("gems_100", ProductType.Consumable, new IDs() {
				{ "gems_100", GooglePlay.Name },
				{ "com.vellefen.veldaveljourneys.gems_100", AppleAppStore.Name }
			});

			builder.AddProduct("gems_500", ProductType.Consumable, new IDs() {
				{ "gems_500", GooglePlay.Name },
				{ "com.vellefen.veldaveljourneys.gems_500", AppleAppStore.Name }
			});

			builder.AddProduct("gems_999", ProductType.Consumable, new IDs() {
				{ "gems_999", GooglePlay.Name },
				{ "com.vellefen.veldaveljourneys.gems_999", AppleAppStore.Name }
			});

			// Initialization is asynchronous; its result arrives in OnInitialized or
			// OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
			this.controller = controller;
			this.extensions = extensions;
            DebugOverlay.Log("IAP Manager initialized.");
		}

		public void OnInitializeFailed(InitializationFailureReason error) {
			DebugOverlay.Log("IAP Manager failed to initialize! " + error.ToString());
		}

		/// <summary>
		/// Returning Complete marks the purchase as handled. When no success callback is set, the
		/// purchase is only logged. Clearing the callback makes it fire at most once per
		/// PurchaseProduct call.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
			string idOfProduct = e.purchasedProduct.definition.id;
			DebugOverlay.Log("Purchase of " + idOfProduct + " successful!");

			if(onPurchaseSuccessful != null) {
				onPurchaseSuccessful(idOfProduct);
				onPurchaseSuccessful = null;
			}

			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// The failure callback receives the reason's name, not the product ID that the success
		/// path passes.
		/// </summary>
		public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
			string idOfProduct = i.definition.id;
            DebugOverlay.Log("Purchase of " + idOfProduct + " failed! Reason: " + p);

			if(onPurchaseFailed != null) {
				onPurchaseFailed(p.ToString());
				onPurchaseFailed = null;
			}
		}
	}
}
