using TabTale.Billing;

/// <summary>
/// The game's store over the billing plugin: a product is owned only when billing says it was
/// paid. The full version holds every other product.
/// </summary>
public class TallenorStoreService
{
    private static TallenorStoreService instance;
    public static TallenorStoreService Instance
    {
        get { return instance ?? (instance = new TallenorStoreService()); }
    }

    public TallenorStoreService()
    {
        instance = this;
    }

    public bool IsPurchasedByProductId(GameProductId pProductId)
    {
        return BillingService.IsPurchased(pProductId.ToString()) || BillingService.IsPurchased(GameProductId.FullVersion.ToString());
    }
}
