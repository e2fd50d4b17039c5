// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security, GooglePlayTangle, AppleTangle):
// the store answers unpaid (a purchase fails with PaymentDeclined) unless a test sets StandInStore.Pay, then the
// product gets a plain JSON receipt; the receipt validator has no key and refuses every receipt.
using System;
using System.Collections.Generic;
using System.Linq;
using Landix.Outside;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        readonly Product[] items;
        internal ProductCollection(Product[] items) { this.items = items; }
        public Product[] all { get { return items; } }
        public Product WithID(string id) { return items.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { definitions.Add(new ProductDefinition(id)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.definitions.Select(d => new Product(d)).ToArray());
            OutsideFrame.Later(() =>
            {
                Debug.Log("STORE initialised with " + string.Join(", ", builder.definitions.Select(d => d.id)));
                listener.OnInitialized(store, store);
            });
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool Pay; // set only by a test's own call: the store then takes the payment
        static int transactions;

        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, Product[] items) { this.listener = listener; products = new ProductCollection(items); }

        public void InitiatePurchase(Product product)
        {
            Console.WriteLine("STORE purchase " + product.definition.id + (Pay ? ": paid" : ": payment declined"));
            OutsideFrame.Later(() =>
            {
                if (!Pay) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                string transactionID = "landix-" + (++transactions);
                product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

        public void RestoreTransactions(Action<bool> callback) { OutsideFrame.Later(() => callback(false)); }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt { }

    public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }

    public class CrossPlatformValidator
    {
        readonly byte[] googleKey, appleRoot;
        readonly string appId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            googleKey = googlePublicKey; appleRoot = appleRootCert; appId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            // No store key exists here, so no signature can be checked: every receipt is refused.
            throw new IAPSecurityException("no store key for " + appId + " (" + googleKey.Length + "/" + appleRoot.Length + " key bytes): receipt refused");
        }
    }

    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
