using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Singleton between the shop and the app store's billing: registers the products, answers
/// their prices and passes each purchase's result back to the caller of BuyProductID.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager instance { get; private set; }

    /// <summary>
    /// A product to register with the store.
    /// </summary>
    public class BuilderProduct
    {
        public string id;
        public ProductType type;

        public BuilderProduct(string _id, ProductType _type)
        {
            id = _id;
            type = _type;
        }
    }

    private IStoreController storeController;
    private Action onInitialized;
    private Action<bool, string, Product, Action> purchaseCallback;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public void InitializingPurchasing(BuilderProduct[] _products, Action _onDone)
    {
        onInitialized = _onDone;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (BuilderProduct product in _products)
        {
            builder.AddProduct(product.id, product.type);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// The product's localized price; empty while the store is not up or does not know the id.
    /// </summary>
    public string GetLocalizedPrice(string _id)
    {
        if (storeController == null)
            return string.Empty;
        Product product = storeController.products.WithID(_id);
        return product == null ? string.Empty : product.metadata.localizedPriceString;
    }

    /// <summary>
    /// Starts a purchase. The callback gets success, a failure message, the product and, on
    /// success, an Action to call once the purchase is saved.
    /// </summary>
    public void BuyProductID(string _id, Action<bool, string, Product, Action> _callback)
    {
        if (storeController == null)
        {
            _callback(false, "The store is not initialized", null, null);
            return;
        }
        Product product = storeController.products.WithID(_id);
        if (product == null || !product.availableToPurchase)
        {
            _callback(false, "Product not available: " + _id, null, null);
            return;
        }
        purchaseCallback = _callback;
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
    {
        storeController = _controller;
        onInitialized();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _purchaseEvent)
    {
        Product product = _purchaseEvent.purchasedProduct;
        purchaseCallback(true, string.Empty, product, delegate
        {
            Debug.Log("Purchase completed: " + product.definition.id);
        });
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product _product, PurchaseFailureReason _failureReason)
    {
        purchaseCallback(false, _failureReason.ToString(), _product, null);
    }
}
