// Stand-in for the publisher SDK's store billing (in-app purchases) and the store behind it: no store and no payment here, so every purchase comes back unpaid, unless a test's own call (AnswerPaid) makes the store take payment.
using System;
using System.Collections.Generic;

namespace NPA
{
    /// <summary>
    /// The store's answer to a purchase: a paid one carries the store's receipt.
    /// </summary>
    public class NPPurchaseResult
    {
        public string ProductId;
        public bool IsPaid;
        public string Receipt;
    }

    public class NPBilling
    {
        private static NPBilling instance;

        public static NPBilling Instance
        {
            get { return instance ?? (instance = new NPBilling()); }
        }

        private bool paid;

        /// <summary>
        /// The receipts of paid purchases the game's server has not yet checked, with their
        /// product.
        /// </summary>
        private readonly Dictionary<string, string> receipts = new Dictionary<string, string>();

        /// <summary>
        /// For tests only: the store takes payment for the purchases that follow, or stops.
        /// </summary>
        public void AnswerPaid(bool paid)
        {
            this.paid = paid;
        }

        /// <summary>
        /// Asks the store to sell the product; the answer comes to onResult.
        /// </summary>
        public void Purchase(string productId, Action<NPPurchaseResult> onResult)
        {
            var result = new NPPurchaseResult { ProductId = productId, IsPaid = paid };
            if (paid)
            {
                result.Receipt = Guid.NewGuid().ToString("N");
                receipts.Add(result.Receipt, productId);
            }
            onResult(result);
        }

        /// <summary>
        /// The store's check of a receipt, as the game's server asks it: true once for a receipt
        /// the store gave for that product.
        /// </summary>
        public bool Redeem(string receipt, string productId)
        {
            string product;
            if (receipt == null || !receipts.TryGetValue(receipt, out product) || product != productId)
                return false;
            receipts.Remove(receipt);
            return true;
        }
    }
}
