/// <summary>
/// Stand-in for the ad offer-wall SDK (show offers, query and spend points), which is not rebuilt:
/// it has no offers, reports 0 points and spends none.
/// </summary>
public class AD
{
    public static readonly AD instance = new AD();

    /// <summary>
    /// The balance is reported to Point.changePoint.
    /// </summary>
    public void QueryPoints()
    {
        if (Point.instance != null)
            Point.instance.changePoint("0");
    }

    /// <summary>
    /// No points are ever earned here, so nothing can be spent.
    /// </summary>
    public bool SpendPoints(int amount)
    {
        return false;
    }

    public void ShowOffers()
    {
    }
}
