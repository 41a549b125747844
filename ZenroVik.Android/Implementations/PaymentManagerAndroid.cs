/*
 * Configures the base payment manager for Android with a single in-app product: the constructor
 * puts UPGRADE_PURCHASE into a one-item list exposed as ProductIdList, and the billing product
 * type is reported as "inapp".
 */
using System.Collections.Generic;
using Stingray.Payment.Android.API;

namespace ZenroVik.Android.Implementations
{
    public class PaymentManagerAndroid : PaymentManager
    {
        public const string UPGRADE_PURCHASE = "stingray.karaoke.kids.testinapp";

        public PaymentManagerAndroid()
        {
            List<string> productIdLists = new List<string>();
            productIdLists.Add(UPGRADE_PURCHASE);
            ProductIdList = productIdLists;
        }

        protected override string BillingProductType => "inapp";

        protected override IList<string> ProductIdList { get; }
    }
}
