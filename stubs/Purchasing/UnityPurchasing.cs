// Stand-in for Unity IAP's entry point (UnityPurchasing) and the store behind it: lists the added products a frame later at one price and answers every purchase unpaid.
using System;
using System.Linq;
using System.Threading;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private const decimal Price = 1.99m;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.Products
                .Select(d => new Product(d, new ProductMetadata(d.id, Price)))
                .ToArray();
            var store = new Store(listener, new ProductCollection(products));
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => listener.OnInitialized(store, store), null);
            }
            else
            {
                listener.OnInitialized(store, store);
            }
        }

        private sealed class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                StandInStore.Purchases.Add(product.definition.id);
                Later(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }

            public void ConfirmPendingPurchase(Product product)
            {
            }

            /// <summary>Never at once: on the caller's loop context, else on the engine's next frame.</summary>
            private static void Later(Action action)
            {
                var context = SynchronizationContext.Current;
                if (context != null)
                {
                    context.Post(_ => action(), null);
                }
                else
                {
                    Engine.After(0f, action);
                }
            }
        }
    }
}
