// Stands in for the app store's billing (Unity IAP's listener API, namespace
// UnityEngine.Purchasing). It answers unpaid: the store comes up at once with the products and the
// prices its console holds (none unless the host's scene or a test sets them), and every purchase
// is declined. Only a test's own code sets approvePurchases.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public string id { get; }

        internal ProductDefinition(string _id)
        {
            id = _id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }

        internal ProductMetadata(string _price)
        {
            localizedPriceString = _price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub, whatever the store holds; in Unity IAP this reflects whether
        /// the store offers the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        /// <summary>The stand-in gives no receipts.</summary>
        public bool hasReceipt { get { return false; } }
        public string receipt { get { return null; } }

        internal Product(string _id, string _price)
        {
            definition = new ProductDefinition(_id);
            metadata = new ProductMetadata(_price);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product _product)
        {
            purchasedProduct = _product;
        }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product WithID(string _id)
        {
            byId.TryGetValue(_id, out Product product);
            return product;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _purchaseEvent);
        void OnPurchaseFailed(Product _product, PurchaseFailureReason _failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product _product);
    }

    public interface IExtensionProvider
    {
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule _module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string _id, ProductType _type)
        {
            ids.Add(_id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Test only: true makes every purchase succeed (ProcessPurchase).</summary>
        public static bool approvePurchases;
        /// <summary>The store's console: each product's price by id, read at Initialize.</summary>
        public static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

        /// <summary>
        /// Unity IAP initializes asynchronously and can report failure through OnInitializeFailed.
        /// This stub calls OnInitialized before Initialize returns and never fails. A product with
        /// no entry in prices gets an empty price string.
        /// </summary>
        public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
        {
            Store store = new Store(_listener);
            foreach (string id in _builder.ids)
                store.products.byId[id] = new Product(id, prices.GetValueOrDefault(id, string.Empty));
            _listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener _listener)
            {
                listener = _listener;
            }

            public void InitiatePurchase(Product _product)
            {
                // This stub answers within the call, where a real store answers later. The result
                // that ProcessPurchase returns is ignored.
                if (approvePurchases)
                    listener.ProcessPurchase(new PurchaseEventArgs(_product));
                else
                    listener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
