// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that knows the configured products and
// answers every purchase "cancelled", unless a test's own StandInStore.PayNext call makes the next one pay.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        UserCancelled,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum FakeStoreUIMode
    {
        Default,
        StandardUser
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
        /// <summary>
        /// Unity IAP's controller also has ConfirmPendingPurchase, but this one has no such member,
        /// so a Pending result from ProcessPurchase is never confirmed later here.
        /// </summary>
        void InitiatePurchase(Product product);
    }

    /// <summary>
    /// This interface is empty in this stub, whereas Unity IAP's IExtensionProvider has
    /// GetExtension&lt;T&gt; for store-specific extensions.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreConfiguration
    {
    }

    public interface IUnityChannelConfiguration : IStoreConfiguration
    {
        bool fetchReceiptPayloadOnPurchase { get; set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
            {
                instance = new StandardPurchasingModule();
            }
            return instance;
        }

        /// <summary>
        /// This setting is stored but read nowhere in this stub, whereas in Unity IAP it chooses
        /// the fake store's dialogs in the editor.
        /// </summary>
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products; }
        }

        /// <summary>The product with this id, or null.</summary>
        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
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

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private readonly List<IStoreConfiguration> configurations = new List<IStoreConfiguration>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            configurations.Add(new UnityChannelConfiguration());
        }

        /// <summary>
        /// The modules passed in are not used by this builder, whereas in Unity IAP they supply the
        /// store that the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        internal IEnumerable<ProductDefinition> Products
        {
            get { return products; }
        }

        /// <summary>Adds a product; a second product with the same id replaces the first.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            foreach (IStoreConfiguration configuration in configurations)
            {
                if (configuration is T)
                {
                    return (T)configuration;
                }
            }
            throw new ArgumentException("Unknown configuration type: " + typeof(T).FullName);
        }

        private class UnityChannelConfiguration : IUnityChannelConfiguration
        {
            public bool fetchReceiptPayloadOnPurchase { get; set; }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers on a later frame: OnInitialized with a controller holding the builder's products, or
        /// OnInitializeFailed(NoProductsAvailable) when the builder has none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.Products.Select(StandInStore.CreateProduct).ToArray();
            LaterCalls.Post(() =>
            {
                if (products.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                listener.OnInitialized(new StandInStore.Controller(listener, new ProductCollection(products)), new StandInStore.Extensions());
            });
        }
    }
}
