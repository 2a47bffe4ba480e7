// Stand-in for Unity IAP (UnityEngine.Purchasing): a store, not rebuilt. Initialize answers at once
// with the configured products, all available. No purchase is ever paid: InitiatePurchase answers
// OnPurchaseFailed(product, UserCancelled) - unless a test has called FakeStore.SetPaying(true),
// the only way to pay, after which it calls ProcessPurchase. Printed through Debug.Log as "[Store] ...".
// Only the members that src/ (Purchaser.cs) uses, plus FakeStore for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    // Test-only switch (not in Unity IAP): whether the store takes payment. Off unless a test turns it on.
    public static class FakeStore
    {
        // Plain static field (the host resets it to false between tests).
        private static bool paying;

        public static void SetPaying(bool pay)
        {
            paying = pay;
        }

        internal static bool Paying
        {
            get { return paying; }
        }
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    // Store-specific ids of a product: store name -> id in that store.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                ids[store] = id;
            }
        }

        internal string ForStore(string store, string fallback)
        {
            string id;
            return ids.TryGetValue(store, out id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal List<Product> Products = new List<Product>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module argument is ignored in this stub, and every call gives a new, empty
            // builder; in Unity IAP the builder takes its store configuration from the module
            // passed in.
            return new ConfigurationBuilder();
        }

        // The store of this platform is Apple's on iOS and macOS, Google Play otherwise.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            bool apple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
            string storeId = storeIDs == null ? id : storeIDs.ForStore(apple ? AppleAppStore.Name : GooglePlay.Name, id);
            Products.Add(new Product(new ProductDefinition(id, storeId, type)));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }

        public bool availableToPurchase
        {
            get { return true; }
        }
    }

    public class ProductCollection
    {
        private List<Product> products;

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product WithID(string id)
        {
            foreach (Product product in products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStoreController controller = new FakeStoreController(listener, builder.Products);
            Debug.Log("[Store] initialized with " + builder.Products.Count + " product(s)");
            listener.OnInitialized(controller, controller);
        }
    }

    // The store itself: its products, purchases, and the Apple extension (restore finds nothing).
    internal class FakeStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private IStoreListener listener;
        private ProductCollection productCollection;

        public FakeStoreController(IStoreListener listener, List<Product> products)
        {
            this.listener = listener;
            productCollection = new ProductCollection(new List<Product>(products));
        }

        public ProductCollection products
        {
            get { return productCollection; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.Log("[Store] no product to purchase");
                return;
            }
            if (FakeStore.Paying)
            {
                Debug.Log("[Store] purchase of " + product.definition.id + " paid (test store set to pay)");
                // The PurchaseProcessingResult that ProcessPurchase returns is ignored here, so
                // Pending leaves nothing open; in Unity IAP a Pending transaction stays unfinished
                // until the app confirms it with ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                Debug.Log("[Store] purchase of " + product.definition.id + " not paid: " + PurchaseFailureReason.UserCancelled);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T)
            {
                return (T)(object)this;
            }
            return default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Store] restore transactions: nothing to restore");
            if (callback != null)
            {
                // The callback gets true at once, with no store contact and no ProcessPurchase
                // call for any product; Unity IAP's restore asks the App Store and can deliver
                // earlier purchases through ProcessPurchase.
                callback(true);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // Placeholder: src/ (Purchaser.cs) only names this namespace in a using and uses nothing in it.
    internal static class SecurityPlaceholder
    {
    }
}
