// Stand-in for TabTale's in-app billing plugin, written for this project from the calls of the
// game's TallenorStoreService: nothing is paid. A product counts as owned only after a test's own
// MarkPaid call.
using System.Collections.Generic;

namespace TabTale.Billing
{
    public static class BillingService
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        public static bool IsPurchased(string productId)
        {
            return paid.Contains(productId);
        }

        // Driver for tests only: marks a product paid, or not paid again.
        public static void MarkPaid(string productId, bool isPaid = true)
        {
            if (isPaid) paid.Add(productId); else paid.Remove(productId);
        }
    }
}
