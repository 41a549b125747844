// Stand-in for the Stingray billing library (not Google Play billing): a purchase as the store
// describes it in JSON.
namespace Stingray.Payment.Android.API
{
    /// <summary>
    /// The fields the app reads from a purchase's JSON; purchaseState "0" is a completed purchase.
    /// </summary>
    public class PurchaseData
    {
        public string productId;

        public string purchaseState;
    }
}
