// Ads/billing stand-in: no ads are served and nothing is bought, so the answer is always "unpaid"
// (ads not disabled). Only a test may change that, through SetAdsDisabledForTest.
public static class AdManager
{
    public static bool ads_disabled { get; private set; }

    /// <summary>For tests only; the game and the example never call it.</summary>
    public static void SetAdsDisabledForTest(bool value)
    {
        ads_disabled = value;
    }
}
