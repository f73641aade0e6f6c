// Stand-in for AdfurikunMovieRewardUtility (Adfurikun ad SDK, reward video): no ad network here; see
// AdfurikunMovieStandIn for how an ad is prepared and played.
public class AdfurikunMovieRewardUtility : AdfurikunMovieStandIn
{
    public static AdfurikunMovieRewardUtility instance;

    public bool isPreparedMovieReward()
    {
        return IsPrepared();
    }

    public void playMovieReward()
    {
        Play();
    }

    private void Awake()
    {
        instance = this;
    }
}
