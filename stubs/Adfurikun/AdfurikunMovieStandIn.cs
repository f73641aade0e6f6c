// Stand-in for what the Adfurikun ad SDK's two movie utilities (reward and interstitial) share: no ad
// network here. One frame after Start an ad counts as prepared (onPrepareSuccess). Playing a prepared
// ad raises onStartPlaying, then after playSeconds of unscaled time onFinishPlaying and onCloseAd, and
// the next ad is prepared a frame later. Playing with nothing prepared raises onFailedPlaying.
using System;
using UnityEngine;

public abstract class AdfurikunMovieStandIn : MonoBehaviour
{
    public Action<string> onPrepareSuccess;
    public Action<string, string> onStartPlaying;
    public Action<string, string> onFinishPlaying;
    public Action<string, string> onFailedPlaying;
    public Action<string, string> onCloseAd;

    /// <summary>The host's handle: when set, no ad is ever prepared (the paths where none is ready).</summary>
    public bool noAdAvailable;

    [SerializeField]
    private float playSeconds = 1f;

    private const string AdnetworkKey = "stand-in";

    private bool preparing;
    private bool skipFrame;
    private bool prepared;
    private bool playing;
    private float playTime;

    private string appId
    {
        get { return GetType().Name; }
    }

    protected bool IsPrepared()
    {
        return prepared && !noAdAvailable;
    }

    protected void Play()
    {
        if (!IsPrepared())
        {
            Raise(onFailedPlaying);
            return;
        }
        prepared = false;
        playing = true;
        playTime = 0f;
        Raise(onStartPlaying);
    }

    private void Start()
    {
        // Start runs before this frame's Update, which is skipped, so the ad is ready a frame later.
        preparing = true;
        skipFrame = true;
    }

    private void Update()
    {
        if (playing)
        {
            playTime += Time.unscaledDeltaTime;
            if (playTime >= playSeconds)
            {
                playing = false;
                Raise(onFinishPlaying);
                Raise(onCloseAd);
                preparing = true;
            }
        }
        else if (preparing && !noAdAvailable)
        {
            if (skipFrame)
            {
                skipFrame = false;
                return;
            }
            preparing = false;
            prepared = true;
            if (onPrepareSuccess != null)
            {
                try
                {
                    onPrepareSuccess(appId);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }
    }

    private void Raise(Action<string, string> callback)
    {
        if (callback == null)
        {
            return;
        }
        try
        {
            callback(appId, AdnetworkKey);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
