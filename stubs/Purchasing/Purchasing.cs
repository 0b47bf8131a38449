// Stand-in for Unity IAP (UnityEngine.Purchasing): an offline store; products are registered, none owned, purchases fail unless a test marked the product paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule { }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored here; every builder starts empty, and products come
        /// only from AddProduct.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        // the offline store has no price list
        public string localizedPriceString { get { return string.Empty; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub; in Unity IAP this depends on what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();
        internal ProductCollection(IEnumerable<ProductDefinition> definitions) { foreach (ProductDefinition d in definitions) all.Add(new Product(d)); }
        internal List<Product> List { get { return all; } }

        public Product WithID(string id)
        {
            foreach (Product p in all) if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        // Initialisation completes at once: the registered products, none owned.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Controller controller = new StandInStore.Controller(listener, new ProductCollection(builder.definitions));
            Debug.Log("UnityPurchasing: stand-in store initialised with " + builder.definitions.Count + " product(s)");
            // OnInitialized is called synchronously, before Initialize returns, and
            // OnInitializeFailed is never called in this stub.
            listener.OnInitialized(controller, controller);
        }
    }

    // The offline store behind UnityPurchasing. Only tests call MarkPaid/Reset; the marks last for the process.
    public static class StandInStore
    {
        internal class IssuedReceipt
        {
            public string productId;
            public string transactionId;
            public string bundleId;
            public DateTime date;
        }

        static readonly HashSet<string> paid = new HashSet<string>();
        static readonly Dictionary<string, IssuedReceipt> issued = new Dictionary<string, IssuedReceipt>();
        static int nextTransaction = 1;

        // Test-only: the store will treat this product as paid (purchase succeeds, restore returns it).
        public static void MarkPaid(string productId) { paid.Add(productId); }

        // Test-only: forget every paid mark and every receipt issued.
        public static void Reset()
        {
            paid.Clear();
            issued.Clear();
            nextTransaction = 1;
        }

        static string Issue(string productId)
        {
            string transactionId = "standin." + nextTransaction++;
            string receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + productId + "\"}";
            issued[receipt] = new IssuedReceipt { productId = productId, transactionId = transactionId, bundleId = Application.identifier, date = DateTime.UtcNow };
            return receipt;
        }

        internal static IssuedReceipt Lookup(string receipt)
        {
            IssuedReceipt r;
            if (receipt == null || !issued.TryGetValue(receipt, out r)) return null;
            return paid.Contains(r.productId) ? r : null;
        }

        internal class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            readonly ProductCollection productCollection;

            public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; productCollection = products; }

            public ProductCollection products { get { return productCollection; } }

            // The store answers on the next frame, after the call has returned, as a real store does.
            public void InitiatePurchase(Product product)
            {
                Action<float> answer = null;
                Action forget = null;
                answer = dt => { forget(); Answer(product); };
                forget = () => { Player.FrameTick -= answer; Player.WorldReset -= forget; };
                Player.FrameTick += answer;
                // If the world resets before the next frame, the pending answer is unhooked and
                // the listener hears nothing, neither ProcessPurchase nor OnPurchaseFailed.
                Player.WorldReset += forget;
            }

            void Answer(Product product)
            {
                if (product == null) return;
                if (productCollection.WithID(product.definition.id) == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!paid.Contains(product.definition.id))
                {
                    Debug.Log("StandInStore: purchase of '" + product.definition.id + "' not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = Issue(product.definition.id);
                // The Complete or Pending result is ignored in this stub; in Unity IAP a Pending
                // purchase stays open until it is confirmed and is delivered again on later
                // launches.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T) return (T)(object)this;
                return default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product p in productCollection.List)
                {
                    if (!paid.Contains(p.definition.id) || p.definition.type == ProductType.Consumable) continue;
                    p.receipt = Issue(p.definition.id);
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                }
                // The callback always gets true here, even when no product was restored.
                if (callback != null) callback(true);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    class StandInPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
        public string transactionID { get; set; }
    }

    public class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class CrossPlatformValidator
    {
        readonly string bundleId;

        /// <summary>
        /// The Google key and the Apple certificate are ignored in this stub; only the bundle id is
        /// kept. Validate checks the receipt against the store's issued receipts, where Unity IAP
        /// checks signatures.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { bundleId = appBundleId; }

        // Valid only for a receipt the stand-in store issued to this app for a product still marked paid.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            StandInStore.IssuedReceipt r = StandInStore.Lookup(unityIAPReceipt);
            if (r == null) throw new IAPSecurityException("Receipt not issued by the store for a paid product");
            if (r.bundleId != bundleId) throw new IAPSecurityException("Receipt issued for another application: " + r.bundleId);
            return new IPurchaseReceipt[] { new StandInPurchaseReceipt { productID = r.productId, purchaseDate = r.date, transactionID = r.transactionId } };
        }
    }
}
