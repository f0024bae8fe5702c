// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in with no store behind it.
// Initialize reports the products the builder was given; every purchase answers unpaid
// (OnPurchaseFailed, PaymentDeclined). Only a test's own call to FakeStore.AnswerPaidForTests
// makes the next purchase answer paid (ProcessPurchase with a receipt).
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public string id { get; private set; }

        /// <summary>
        /// The product type is dropped here, unlike Unity IAP, whose definition keeps it.
        /// </summary>
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
        }
    }

    // No store gives prices here: the price is zero and the title is the product id.
    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string isoCurrencyCode { get; private set; }

        public ProductMetadata(string title)
        {
            localizedPrice = 0m;
            localizedPriceString = string.Empty;
            localizedTitle = title;
            isoCurrencyCode = "USD";
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here, whereas in Unity IAP they choose the store products are
        /// bought from.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once with the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStore store = new FakeStore(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
            listener.OnInitialized(store, store);
        }
    }

    public class FakeStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions, IAppleExtensions
    {
        private static bool answerPaid;
        private static int transactionCount;

        private IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal FakeStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        // Test-only: when true, the next InitiatePurchase answers paid (once), then purchases answer unpaid again.
        public static void AnswerPaidForTests(bool paid)
        {
            answerPaid = paid;
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!answerPaid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            answerPaid = false;
            transactionCount++;
            product.transactionID = "test-" + transactionCount;
            product.receipt = "{\"Store\":\"test\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
            // The returned result is ignored, so a Pending answer is never held for confirmation
            // as Unity IAP holds it.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(IStoreExtension)this;
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }

    public interface IStoreExtension { }
}
