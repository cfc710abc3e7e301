// Stand-in for the publisher SDK's store billing (in-app purchases): no store and no payment here, so every purchase comes back unpaid.
using System;

namespace NPA
{
    /// <summary>
    /// The store's answer to a purchase: paid ones carry the store's receipt, their price and the
    /// store they were paid in.
    /// </summary>
    public class NPPurchaseResult
    {
        public string ProductId;
        public bool IsPaid;
        public string Receipt;
        public long PriceMicros;
        public string CurrencyCode;
        public string Market;
    }

    public class NPBilling
    {
        private static NPBilling instance;

        public static NPBilling Instance
        {
            get { return instance ?? (instance = new NPBilling()); }
        }

        /// <summary>
        /// Asks the store to sell the product; the answer comes to onResult. Nothing is paid here.
        /// </summary>
        public void Purchase(string productId, Action<NPPurchaseResult> onResult)
        {
            onResult(new NPPurchaseResult { ProductId = productId, IsPaid = false });
        }
    }
}
