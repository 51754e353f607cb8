using TabTale.Billing;

// A product is owned when billing says it (or the full version) was paid.
public class TallenorStoreService
{
    private static TallenorStoreService instance;
    public static TallenorStoreService Instance
    {
        get { return instance ?? (instance = new TallenorStoreService()); }
    }

    public bool IsPurchasedByProductId(GameProductId pProductId)
    {
        return BillingService.IsPurchased(pProductId.ToString()) || BillingService.IsPurchased(GameProductId.FullVersion.ToString());
    }
}
