// Stand-in for the store behind Unity IAP: the product prices it reports and its answer to purchases, with the
// calls a test makes to set a price or to let the next purchase of a product pay.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIns;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        private const decimal DefaultPrice = 0.99m;
        private const string DefaultCurrency = "USD";

        private static readonly Dictionary<string, ProductMetadata> prices = new Dictionary<string, ProductMetadata>();
        private static readonly List<string> payNext = new List<string>();

        /// <summary>
        /// For tests: the price the store reports for a product initialised after this call. Products without
        /// a set price cost 0.99 USD ("$0.99").
        /// </summary>
        public static void SetPrice(string productId, decimal price, string isoCurrencyCode, string localizedPriceString)
        {
            prices[productId] = new ProductMetadata(localizedPriceString, productId, string.Empty, isoCurrencyCode, price);
        }

        /// <summary>
        /// For tests: the next purchase of this product pays (ProcessPurchase with a receipt) instead of being
        /// cancelled by the user. Each call lets one purchase through.
        /// </summary>
        public static void PayNext(string productId)
        {
            payNext.Add(productId);
        }

        /// <summary>For tests: forgets the set prices and the purchases let through.</summary>
        public static void ClearTestSettings()
        {
            prices.Clear();
            payNext.Clear();
        }

        internal static Product CreateProduct(ProductDefinition definition)
        {
            ProductMetadata metadata;
            if (!prices.TryGetValue(definition.id, out metadata))
            {
                metadata = new ProductMetadata("$" + DefaultPrice.ToString(CultureInfo.InvariantCulture), definition.id,
                    string.Empty, DefaultCurrency, DefaultPrice);
            }
            return new Product(definition, metadata);
        }

        internal sealed class Extensions : IExtensionProvider
        {
        }

        internal sealed class Controller : IStoreController
        {
            private readonly IStoreListener listener;
            private Product pending;

            internal Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            /// <summary>
            /// Answers on a later frame: ProcessPurchase when a test let this product's next purchase pay,
            /// otherwise OnPurchaseFailed(UserCancelled). One purchase at a time.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
                {
                    LaterCalls.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (pending != null)
                {
                    LaterCalls.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                pending = product;
                LaterCalls.Post(() =>
                {
                    pending = null;
                    if (!payNext.Remove(product.definition.id))
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                        return;
                    }
                    product.transactionID = "StandInStore." + Guid.NewGuid().ToString("N");
                    product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
