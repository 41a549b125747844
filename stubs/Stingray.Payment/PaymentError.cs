// Stand-in for the Stingray billing library (not Google Play billing): why a store call failed.
namespace Stingray.Payment.Core
{
    public enum PaymentError
    {
        /// <summary>
        /// The product is not sold by the store.
        /// </summary>
        ItemUnavailable,

        /// <summary>
        /// The store cannot be reached, or the payment manager is not started.
        /// </summary>
        PurchaseServiceUnavailable,

        /// <summary>
        /// The product was already bought.
        /// </summary>
        ItemAlreadyOwned,

        /// <summary>
        /// The purchase did not go through.
        /// </summary>
        UserCancelled
    }
}
