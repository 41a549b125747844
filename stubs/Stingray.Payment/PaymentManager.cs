// Stand-in for the Stingray billing library (not Google Play billing): there is no store, so it
// answers unpaid. The products are the registered product ids, nothing has been bought and a
// purchase does not go through. Only a test, through PaymentManager.TestStore, can set purchases,
// let the next purchase through or make the store unavailable.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Stingray.Payment.Core;
using Stingray.Utils.API;

namespace Stingray.Payment.Android.API
{
    /// <summary>
    /// The app's billing: a subclass names its products and their billing type. Every answer is
    /// given on the main looper, as the store's callbacks are.
    /// </summary>
    public abstract class PaymentManager
    {
        private const string TAG = "Billing";

        private readonly Handler mainHandler = new Handler(Looper.MainLooper);
        private bool started;

        /// <summary>
        /// The ids of the products the app sells.
        /// </summary>
        protected abstract IList<string> ProductIdList { get; }

        /// <summary>
        /// "inapp" for one-time products, "subs" for subscriptions.
        /// </summary>
        protected abstract string BillingProductType { get; }

        protected Activity Activity { get; private set; }

        public void Initialize(Activity activity)
        {
            Activity = activity;
        }

        /// <summary>
        /// Connects to the store; the calls below fail with PurchaseServiceUnavailable until then.
        /// </summary>
        public void StartPaymentManager()
        {
            started = true;
            Log.Debug(TAG, "started");
        }

        public void StopPaymentManager()
        {
            started = false;
            Log.Debug(TAG, "stopped");
        }

        /// <summary>
        /// The registered products, one per product id.
        /// </summary>
        public Promise<IList<IProduct>, PaymentError> GetProducts()
        {
            var promise = new Promise<IList<IProduct>, PaymentError>();
            var error = StoreError();
            if (error != null)
            {
                Answer(promise, error.Value, "GetProducts");
            }
            else
            {
                IList<IProduct> products = ProductIdList.Select(id => (IProduct)new Product(id)).ToList();
                Log.Debug(TAG, "GetProducts (" + BillingProductType + "): " + string.Join(", ", ProductIdList));
                mainHandler.Post(() => promise.Fulfill(products));
            }
            return promise;
        }

        /// <summary>
        /// The purchases made, each as the store's JSON (see PurchaseData).
        /// </summary>
        public Promise<IList<string>, PaymentError> GetPurchases()
        {
            var promise = new Promise<IList<string>, PaymentError>();
            var error = StoreError();
            if (error != null)
            {
                Answer(promise, error.Value, "GetPurchases");
            }
            else
            {
                IList<string> purchases = TestStore.Purchases;
                Log.Debug(TAG, "GetPurchases: " + purchases.Count + " purchase(s)");
                mainHandler.Post(() => promise.Fulfill(purchases));
            }
            return promise;
        }

        /// <summary>
        /// Fails with ItemUnavailable for a product the app does not sell, and else with
        /// UserCancelled, unless a test set another outcome.
        /// </summary>
        public Promise<StingrayVoid, PaymentError> BuyProduct(IProduct product)
        {
            var promise = new Promise<StingrayVoid, PaymentError>();
            var error = StoreError();
            if (error == null && !ProductIdList.Contains(product.ProductId))
            {
                error = PaymentError.ItemUnavailable;
            }
            if (error == null)
            {
                error = TestStore.Buy(product.ProductId);
            }

            if (error != null)
            {
                Answer(promise, error.Value, "BuyProduct " + product.ProductId);
            }
            else
            {
                Log.Debug(TAG, "BuyProduct " + product.ProductId + ": bought");
                mainHandler.Post(() => promise.Fulfill(null));
            }
            return promise;
        }

        /// <summary>
        /// True when the activity result is that of a purchase screen; this store opens none, so a
        /// result is never one of its own.
        /// </summary>
        public bool ValidatePurchaseResult(int requestCode, Result resultCode, Intent data)
        {
            return false;
        }

        private PaymentError? StoreError()
        {
            if (!started || TestStore.Unavailable)
            {
                return PaymentError.PurchaseServiceUnavailable;
            }
            return null;
        }

        private void Answer<T>(Promise<T, PaymentError> promise, PaymentError error, string call)
        {
            Log.Debug(TAG, call + ": " + error);
            mainHandler.Post(() => promise.Fail(error));
        }

        private sealed class Product : IProduct
        {
            public Product(string productId)
            {
                ProductId = productId;
            }

            public string ProductId { get; }
        }

        /// <summary>
        /// The store's state, for tests only: what has been bought, how the next purchase ends and
        /// whether the store can be reached. Reset puts back the unpaid store. Nothing else sets
        /// it: no start, setting, file or host command.
        /// </summary>
        public static class TestStore
        {
            private static readonly object gate = new object();
            private static readonly List<string> purchases = new List<string>();
            private static PaymentError? nextPurchase = PaymentError.UserCancelled;
            private static bool unavailable;

            /// <summary>
            /// The purchases the store reports, each as the store's JSON, for example
            /// {"productId":"...","purchaseState":0}. A purchase that goes through adds one.
            /// </summary>
            public static IList<string> Purchases
            {
                get { lock (gate) { return purchases.ToList(); } }
            }

            /// <summary>
            /// How the next purchase ends: null lets it through, an error fails it with that error;
            /// after one purchase it is back to UserCancelled.
            /// </summary>
            public static PaymentError? NextPurchase
            {
                get { lock (gate) { return nextPurchase; } }
                set { lock (gate) { nextPurchase = value; } }
            }

            /// <summary>
            /// Every call fails with PurchaseServiceUnavailable while it is set.
            /// </summary>
            public static bool Unavailable
            {
                get { lock (gate) { return unavailable; } }
                set { lock (gate) { unavailable = value; } }
            }

            public static void Reset()
            {
                lock (gate)
                {
                    purchases.Clear();
                    nextPurchase = PaymentError.UserCancelled;
                    unavailable = false;
                }
            }

            /// <summary>
            /// The outcome of buying the product, null when it is bought.
            /// </summary>
            internal static PaymentError? Buy(string productId)
            {
                lock (gate)
                {
                    var outcome = nextPurchase;
                    nextPurchase = PaymentError.UserCancelled;
                    if (outcome == null)
                    {
                        purchases.Add("{\"productId\":\"" + productId + "\",\"purchaseState\":0}");
                    }
                    return outcome;
                }
            }
        }
    }
}
