using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Unity IAP store listener. The store references are static, so they outlive this component, and
/// any later instance skips re-initialization.
/// </summary>
public class PurchaserIAP : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    // General product identifiers for the consumable, non-consumable, and subscription products.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.
    public static string kProductIDConsumable = "Tip";
    /// <summary>
    /// Must equal the store-side product id exactly. ProcessPurchase and the receipt loop both
    /// compare it case-sensitively.
    /// </summary>
    public static string kProductIdUnlockFullGame = "unlock.full.game";
    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";


    void Awake()
    {
    }

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        Debug.Log("IAP: " + kProductIdUnlockFullGame);
    }

    public void InitializePurchasing() 
    {
        if (IsInitialized())
        {
            //Already initialized
            return;
        }

		var module = StandardPurchasingModule.Instance();

        // Only the unlock product is registered, and only in the free version. A purchase of any
        // other id fails the lookup in BuyProductID.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        // Add a product to sell / restore by way of its identifier.
        if( DebugEngine.Instance.IsFreeVersion )
        builder.AddProduct(kProductIdUnlockFullGame, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are assigned together in OnInitialized. Until then, buy, restore and price
    /// calls all take their fallback paths.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }



    public void BuyConsumable()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDConsumable);
    }

    public void BuyFullGame()
    {
        // Buy the full game unlock product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIdUnlockFullGame);
    }


    public void BuySubscription()
    {
        // Buy the subscription product using its the general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDSubscription);
    }


    private void SendPurchaseInProgress()
    {
        if (Context.Me != null && Context.Me.EventManager != null)
            Context.Me.EventManager.SendEvent(EventId.AppFullVersionUnlockRequested);
    }

    private void SendPurchaseSuccess(bool success)
    {
        if (Context.Me != null && Context.Me.EventManager != null)
            Context.Me.EventManager.SendEvent(EventId.AppFullVersionUnlockSuccess, success);
    }

    public string GetPriceStringForGameUnlock()
    {
        // An empty string means not initialized, unknown product, or not purchasable. Callers
        // should treat empty as no price to show.
        string priceString = string.Empty;
        if ( IsInitialized() )
        {
            var p = m_StoreController.products.WithID(kProductIdUnlockFullGame);
            if (p != null && p.availableToPurchase)
            {
                priceString = p.metadata.localizedPriceString;
            }
        }

        return priceString;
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
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
                // InitiatePurchase is asynchronous. The final result event comes later from
                // ProcessPurchase or OnPurchaseFailed.
                SendPurchaseInProgress();
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // No purchase was started, but listeners still get a failure result, so they are
                // not left waiting.
                SendPurchaseSuccess(false);
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retry initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
            SendPurchaseSuccess(false);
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
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Explicit restore is only attempted on Apple platforms. Elsewhere, restore only logs.
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.OrdinalIgnoreCase))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Or ... a non-consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIdUnlockFullGame, StringComparison.Ordinal))
        {
            // The unlock is applied only if the receipt validates and lists this exact product id.
            if (ProcessPurchaseWithValidation(args, kProductIdUnlockFullGame))
            {
                DebugEngine.Instance.UnlockFreeVersion();

                Context.Me.EventManager.SendEvent(EventId.ShowDebugText, "Purchased unlock IAP successfully!");
            }
            else
            {
                Context.Me.EventManager.SendEvent(EventId.ShowDebugText, "Purchased unlock IAP failed!");
            }

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Or ... a subscription product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Sent after every branch above, whatever the product or the validation outcome.
        SendPurchaseSuccess(true);
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    // Your app can frequently validate their own receipts with Unity IAP without needing to implement any security 
    // code but you can increase the security of your server side validation prior to providing content by using 
    // the CrossPlatformValidator class
    public bool ProcessPurchaseWithValidation(PurchaseEventArgs e, string productId)
    {
        bool validPurchase = false;

        // Prepare the validator with the secrets we prepared in the Editor obfuscation window.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        // Validate throws IAPSecurityException for a receipt that fails checking. Other exception
        // types are not caught here and reach ProcessPurchase.
        try {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(e.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            // An Apple receipt can list several products. The loop stops at the first matching id,
            // and no match leaves validPurchase false.
            foreach (IPurchaseReceipt productReceipt in result) {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);

                if (productReceipt.productID == productId)
                {
                    validPurchase = true;
                    break;
                }
            }
        } catch (IAPSecurityException) {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }


        return validPurchase;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        // Lets listeners that saw the in-progress event clear that state.
        SendPurchaseSuccess(false);
    }
}
