/*
 * Test screen for movie ads. At Start it hooks logging callbacks onto the reward and interstitial
 * movie utility singletons and wires two buttons to play each ad. Update turns each button on only
 * while its ad reports that it is prepared. Every callback only writes a debug log with the app ID
 * and, where one is given, the ad network key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex
{
	public class TestAd : MonoBehaviour
	{
		[SerializeField] private Button playRewardButton;
		[SerializeField] private Button playInterstitialButton;

		private AdfurikunMovieRewardUtility movieRewardUtility;
		private AdfurikunMovieInterstitialUtility movieInterstitialUtility;

		private void Start()
		{
			// 動画広告取得先の準備
			this.movieRewardUtility = AdfurikunMovieRewardUtility.instance;
			this.movieRewardUtility.onPrepareSuccess = this.MovieRewardOnPrepareSuccess;
			this.movieRewardUtility.onStartPlaying = this.MovieRewardOnStartPlaying;
			this.movieRewardUtility.onFinishPlaying = this.MovieRewardOnFinishedPlaying;
			this.movieRewardUtility.onFailedPlaying = this.MovieRewardOnFailedPlaying;
			this.movieRewardUtility.onCloseAd = this.MovieRewardOnCloseAd;
			this.movieInterstitialUtility = AdfurikunMovieInterstitialUtility.instance;
			this.movieInterstitialUtility.onPrepareSuccess = this.MovieInterstitialOnPrepareSuccess;
			this.movieInterstitialUtility.onStartPlaying = this.MovieInterstitialOnStartPlaying;
			this.movieInterstitialUtility.onFinishPlaying = this.MovieInterstitialOnFinishedPlaying;
			this.movieInterstitialUtility.onFailedPlaying = this.MovieInterstitialOnFailedPlaying;
			this.movieInterstitialUtility.onCloseAd = this.MovieInterstitialOnCloseAd;

			// このへんはUIまわり
			this.playRewardButton.onClick.AddListener( this.PlayMovieReward );
			this.playInterstitialButton.onClick.AddListener( this.PlayMovieInterstitial );
		}

		private void Update()
		{
			// Unity's bool test; when the utility is missing or destroyed, the button state is
			// left as it is.
			if( this.movieRewardUtility )
			{
				// Polled every frame, so the button follows the ad's ready state.
				this.playRewardButton.interactable = this.movieRewardUtility.isPreparedMovieReward();
			}

			if( this.movieInterstitialUtility )
			{
				this.playInterstitialButton.interactable = this.movieInterstitialUtility.isPreparedMovieInterstitial();
			}
		}

		// リワード動画ボタンが押されたら
		private void PlayMovieReward()
		{
			// Guards against a press when the utility is missing or the ad stopped being ready
			// since the last Update.
			if( null == this.movieRewardUtility || !this.movieRewardUtility.isPreparedMovieReward() )
			{
				return;
			}

			UnityEngine.Debug.LogFormat( "<MovieReward> Play" );
			// Results come back only through the callbacks assigned in Start.
			this.movieRewardUtility.playMovieReward();
		}

		// インタースティシャル動画ボタンが押されたら
		private void PlayMovieInterstitial()
		{
			// Same readiness guard as the reward button, for the interstitial utility.
			if( null == this.movieInterstitialUtility || !this.movieInterstitialUtility.isPreparedMovieInterstitial() )
			{
				return;
			}

			UnityEngine.Debug.LogFormat( "<MovieInterstitial> Play" );
			this.movieInterstitialUtility.playMovieInterstitial();
		}

		// リワード動画の準備が終わったら
		private void MovieRewardOnPrepareSuccess( string appId )
		{
			// The prepare callback receives only the app ID; the other callbacks also get the
			// network key.
			UnityEngine.Debug.LogFormat( "<MovieReward> OnPrepareSuccess: {0}", appId );
		}

		// リワード動画を見始めたら
		private void MovieRewardOnStartPlaying( string appId, string adnetworkKey )
		{
			// Logs the app ID and the network key that serves this play.
			UnityEngine.Debug.LogFormat( "<MovieReward> OnStartPlaying: {0}, {1}", appId, adnetworkKey );
		}

		// 動画を最後まで見たら
		private void MovieRewardOnFinishedPlaying( string appId, string adnetworkKey )
		{
			// Logs only; no reward is granted anywhere in this test code.
			UnityEngine.Debug.LogFormat( "<MovieReward> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey );
		}

		// 動画の途中で終わったら
		private void MovieRewardOnFailedPlaying( string appId, string adnetworkKey )
		{
			// Logs only; nothing is retried after a failed play.
			UnityEngine.Debug.LogFormat( "<MovieReward> OnFailedPlaying: {0}, {1}", appId, adnetworkKey );
		}

		// 動画を見終わって広告画面を閉じたら
		private void MovieRewardOnCloseAd( string appId, string adnetworkKey )
		{
			// Logs only; the button turns back on once Update sees a prepared ad again.
			UnityEngine.Debug.LogFormat( "<MovieReward> OnCloseAd: {0}, {1}", appId, adnetworkKey );
		}


		// インタースティシャル動画の準備が終わったら
		private void MovieInterstitialOnPrepareSuccess( string appId )
		{
			// Logs only, as for the reward prepare callback.
			UnityEngine.Debug.LogFormat( "<MovieInterstitial> OnPrepareSuccess: {0}", appId );
		}

		// インタースティシャル動画を見始めたら
		private void MovieInterstitialOnStartPlaying( string appId, string adnetworkKey )
		{
			// Logs the app ID and the network key for the interstitial play.
			UnityEngine.Debug.LogFormat( "<MovieInterstitial> OnStartPlaying: {0}, {1}", appId, adnetworkKey );
		}

		// 動画を最後まで見たら
		private void MovieInterstitialOnFinishedPlaying( string appId, string adnetworkKey )
		{
			// Logs only, with the same fields as the other play callbacks.
			UnityEngine.Debug.LogFormat( "<MovieInterstitial> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey );
		}

		// 動画の途中で終わったら
		private void MovieInterstitialOnFailedPlaying( string appId, string adnetworkKey )
		{
			// Logs only; nothing is retried.
			UnityEngine.Debug.LogFormat( "<MovieInterstitial> OnFailedPlaying: {0}, {1}", appId, adnetworkKey );
		}

		// 動画を見終わって広告画面を閉じたら
		private void MovieInterstitialOnCloseAd( string appId, string adnetworkKey )
		{
			// Logs only, when the interstitial screen closes.
			UnityEngine.Debug.LogFormat( "<MovieInterstitial> OnCloseAd: {0}, {1}", appId, adnetworkKey );
		}
	}
}
