/*
 * Sets up Unity IAP with the single non-consumable "no_ads" product, buys it, restores it, and
 * validates receipts locally with CrossPlatformValidator. Start calls InitializePurchasing. Unity
 * IAP then calls OnInitialized, which stores the controller and extension provider in static
 * fields that every purchase and restore path checks through IsInitialized. OnInitialized checks
 * receipts already on the device, and ProcessPurchase checks each delivered purchase. Both record
 * the outcome in PlayerPrefs as a PurchaseStatus, which gates the analytics events.
 * ProcessPurchase calls AdManager.instance.PurchaseNoAds only for a validated "no_ads" receipt.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using GameAnalyticsSDK;

namespace SecretIO
{
	public class Purchaser : MonoBehaviour, IStoreListener
	{
		public static Purchaser instance;

		public static string nonConsumableRemoveAds = "no_ads";

		/// <summary>
		/// These are static, so the connection outlives this object and Start skips
		/// InitializePurchasing once they are set.
		/// </summary>
		private static IStoreController m_StoreController;          // The Unity Purchasing system.
		private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

		private string prefPurchaseValidated = "PurchaseValidated";
		/// <summary>
		/// The status is stored as the enum's integer value, so reordering PurchaseStatus members
		/// would change the meaning of values already saved on devices. A missing key reads as 0,
		/// which is None.
		/// </summary>
		private PurchaseStatus PurchaseValidated
		{
			get
			{
				return (PurchaseStatus)PlayerPrefs.GetInt(prefPurchaseValidated, 0);
			}
			set
			{
				PlayerPrefs.SetInt(prefPurchaseValidated, (int)value);
			}
		}
		/// <summary>
		/// The Old values come from receipts found in OnInitialized; Valid and Invalid come from
		/// ProcessPurchase.
		/// </summary>
		private enum PurchaseStatus
		{
			None,
			Valid,
			Invalid,
			OldValid,
			OldInvalid,
		}

		private static Action<Boolean> restoreAction;

		void Awake()
		{
			if (instance == null)
				instance = this;
			else if (instance != this)
				Destroy(gameObject);
		}

		void Start()
		{
			if (m_StoreController == null)
			{
				// Begin to configure our connection to Purchasing
				InitializePurchasing();
			}
		}

		public void InitializePurchasing()
		{
			// If we have already connected to Purchasing ...
			if (IsInitialized())
			{
				// ... we are done here.
				return;
			}

			// Create a builder, first passing in a suite of Unity provided stores.
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			// BuyProductID and the Android restore branch look the product up by this same id
			// string.
			builder.AddProduct(nonConsumableRemoveAds, ProductType.NonConsumable);

			// Initialization is asynchronous. The result arrives in OnInitialized or
			// OnInitializeFailed.
			UnityPurchasing.Initialize(this, builder);
		}

		private bool IsInitialized()
		{
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		/// <summary>
		/// Logs the button click, then starts buying the "no_ads" product.
		/// </summary>
		public void BuyConsumable()
		{
			GameAnalytics.NewDesignEvent("NoAds_ButtonClicked");
			BuyProductID(nonConsumableRemoveAds);
		}


		void BuyProductID(string productId)
		{
			// If Purchasing has been initialized ...
			if (IsInitialized())
			{
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID(productId);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase)
				{
					GamePhoDebug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
					// asynchronously.
					m_StoreController.InitiatePurchase(product);
				}
				// Otherwise ...
				else
				{
					// ... report the product look-up failure situation  
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			// Otherwise ...
			else
			{
				// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
				// retrying initiailization.
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}



		// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
		// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
		public void RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
				GamePhoDebug.Log("RestorePurchases FAIL. Not initialized.");
				return;
			}

			// If we are running on an Apple device ... 
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
			 Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				GamePhoDebug.Log("RestorePurchases started ...");

				// Fetch the Apple store-specific subsystem.
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) =>
				{
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					GamePhoDebug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			}
			// Otherwise ...
			else if (Application.platform == RuntimePlatform.Android)
			{
				// ... begin restoring purchases
				GamePhoDebug.Log("RestorePurchases started ...");

				var item = m_StoreController.products.WithID(nonConsumableRemoveAds);
				if (item != null)
				{
					if (item.hasReceipt)
					{
						GamePhoDebug.Log("Restore item : " + item.definition.id);
					}
				}
			}
			// Otherwise ...
			else
			{
				// Restoring purchases is not supported on this platform.
				Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}

		#region IStoreListener
		/// Called when Unity IAP is ready to make purchases.
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			GamePhoDebug.Log("OnInitialized: PASS");

			// Overall Purchasing system, configured with products for this application.
			m_StoreController = controller;
			// Store specific subsystem, for accessing device-specific store features.
			m_StoreExtensionProvider = extensions;

			// This runs only while no status has been saved, so startup receipts are checked until
			// some status is stored. After ProcessPurchase or an earlier run sets one, this block
			// is skipped.
			if (PurchaseValidated == PurchaseStatus.None && controller.products.all.Length > 0)
			{
				foreach (Product p in controller.products.all)
				{
					if (p.hasReceipt)
					{

						bool validPurchase = true;

						// Use the Validator to validate the receipt
						var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
						 AppleTangle.Data(), Application.bundleIdentifier);

						try
						{
							// On Google Play, result has a single product ID.
							IPurchaseReceipt[] result = validator.Validate(p.receipt);

							GamePhoDebug.Log("Old Valid receipt");

							// Each product with a receipt overwrites the status, so the last one
							// checked decides what is saved.
							PurchaseValidated = PurchaseStatus.OldValid;
						}
						catch (IAPSecurityException)
						{
							Debug.Log("Old Invalid receipt");

							validPurchase = false;
							PurchaseValidated = PurchaseStatus.OldInvalid;
						}

						if (validPurchase)
						{
							GameAnalytics.NewDesignEvent("NoAds_ValidOldPurchase");
						}
						else
						{
							GameAnalytics.NewDesignEvent("NoAds_InvalidOldPurchase");
						}
					}
				}
			}
		}


		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
			GamePhoDebug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}


		/// <summary>
		/// Unity IAP calls this for each delivered purchase. An invalid receipt only logs and may
		/// mark the status Invalid. A valid "no_ads" receipt removes ads and may mark it Valid. For
		/// example, on a fresh install a valid purchase moves None to Valid and sends
		/// NoAds_ValidPurchase. A later delivery with status Valid still calls PurchaseNoAds but
		/// sends no event.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			bool validPurchase = true;

			// Use the Validator to validate the receipt
			var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
			 AppleTangle.Data(), Application.bundleIdentifier);

			try
			{
				// On Google Play, result has a single product ID.
				IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
			}
			catch (IAPSecurityException)
			{
				Debug.Log("Invalid receipt, not unlocking content");
				validPurchase = false;
				// Valid and OldValid are left untouched, so a failed check never overwrites a
				// previously validated status.
				if (PurchaseValidated == PurchaseStatus.None || PurchaseValidated == PurchaseStatus.OldInvalid || PurchaseValidated == PurchaseStatus.Invalid)
				{
					GameAnalytics.NewDesignEvent("NoAds_InvalidPurchase");
					PurchaseValidated = PurchaseStatus.Invalid;
				}
			}

			if (validPurchase)
			{
				if (String.Equals(args.purchasedProduct.definition.id, nonConsumableRemoveAds, StringComparison.Ordinal))
				{
					GamePhoDebug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}' Receipt:{1}", args.purchasedProduct.definition.id, args.purchasedProduct.receipt));
					AdManager.instance.PurchaseNoAds();

					// The same gate applies here: Valid and OldValid stay as they are, so
					// NoAds_ValidPurchase is sent only when the status changes to Valid.
					if (PurchaseValidated == PurchaseStatus.None || PurchaseValidated == PurchaseStatus.OldInvalid || PurchaseValidated == PurchaseStatus.Invalid)
					{
						GameAnalytics.NewDesignEvent("NoAds_ValidPurchase");
						PurchaseValidated = PurchaseStatus.Valid;
					}
				}
				// Or ... an unknown product has been purchased by this user.
				else
				{
					Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
				}
			}

			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
			// saving purchased products to the cloud, and when that save is delayed. 
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
			// this reason with the user to guide their troubleshooting actions.
			Debug.Log(string.Format("OnPurchaseFailed: FAIL. PurchaseFailureReason: {0}", failureReason));
		}


		#endregion
	}
}
