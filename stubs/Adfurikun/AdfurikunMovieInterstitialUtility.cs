// Stand-in for AdfurikunMovieInterstitialUtility (Adfurikun ad SDK, interstitial video): no ad network here; see
// AdfurikunMovieStandIn for how an ad is prepared and played.
public class AdfurikunMovieInterstitialUtility : AdfurikunMovieStandIn
{
    public static AdfurikunMovieInterstitialUtility instance;

    public bool isPreparedMovieInterstitial()
    {
        return IsPrepared();
    }

    public void playMovieInterstitial()
    {
        Play();
    }

    private void Awake()
    {
        instance = this;
    }
}
