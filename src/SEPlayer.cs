/*
 * Plays sound effects through 10 one-shot AudioSources and 10 looping AudioSources, all created as
 * children in Awake. Clips are loaded from Resources under "Audios/SE/" and cached by file name.
 * Update sets every source's volume from the master volume and mute flag each frame, and
 * multiplies loop volumes by a per-channel fade rate that FadeStopAndPlay coroutines drive.
 * audioStopRequests holds one key per AudioSource while a fade runs, so overlapping fades on the
 * same source are dropped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using UnityEngine;
using TelvaBex.CalnoTor;

namespace TelvaBex {

	// ゲーム中のSEを管理するクラス
	public class SEPlayer : SingletonMonoBehaviour<SEPlayer> {

		private static readonly string SEDir = "Audios/SE/";
		private static readonly int ChannelNum = 10;
		private static readonly int LoopChannelNum = 10;
		/// <summary>
		/// Clips named here are loaded in Awake and are kept when StopAndUnloadAudioClip frees the
		/// rest.
		/// </summary>
		[SerializeField] private string[] preLoadClipFileName;

		private bool isMute;
		private AudioSource[] audioSources = new AudioSource[ChannelNum];

		private AudioSource[] loopAudioSources = new AudioSource[LoopChannelNum];
		/// <summary>
		/// A fade multiplier from 0 to 1 for each loop channel, applied to volume in UpdateVolume.
		/// </summary>
		private float[] loopAudioVolumeFadeRate = new float[LoopChannelNum];

		private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
		/// <summary>
		/// Holds the GetHashCode of each AudioSource with a fade in progress.
		/// </summary>
		private HashSet<int> audioStopRequests = new HashSet<int>();


		/// <summary>
		/// Applied to every source by Update, so a change takes effect on the next frame.
		/// </summary>
		private float seMasterVolume = 1.0f;
		private StringBuilder stringBuilder = new StringBuilder(); // ロード用

		// SEのボリュームを調整
		public float SEMasterVolume {
			get {
				return this.seMasterVolume;
			}
			set {
				if( this.seMasterVolume != value ) {
					this.seMasterVolume = value;
				}
			}
		}

		// ミュートの有効無効
		public bool IsMute {
			get {
				return this.isMute;
			}
			set {
				if( this.isMute != value ) {
					this.isMute = value;
				}
			}
		}

		//　単発再生
		public void PlayOneShot( int channel, string fileName ) {
			LoadAudioClip( fileName );

			// Channel must be 0 to 9; a file that fails to load leaves no dictionary entry, and
			// the lookup below throws.
			audioSources[channel].volume = GetSEVolume();
			audioSources[channel].loop = false;
			// PlayOneShot lets sounds on one channel overlap instead of replacing each other.
			audioSources[channel].PlayOneShot( audioClips[fileName] );
		}

		//　単発再生 - AudioSourceにClipを設定して再生
		public void PlayClipSetOneShot(int channel, string fileName)
		{
			LoadAudioClip(fileName);

			audioSources[channel].volume = GetSEVolume();
			audioSources[channel].loop = false;
			audioSources[channel].clip = audioClips[fileName];	//これを実行するとclip(AudioClip)変数が更新される
			// Replaces whatever clip the channel was playing.
			audioSources[channel].Play();
		}

		// 即時中断
		public void StopInstant( int channel ) {
			audioSources[channel].Stop();
		}
		

		//　ループ再生 - BGMや環境音を再生する際に使用
		public void PlayLoop( int channel, string fileName, float fadeinDuration = 1.0f, float fadeoutDuration = 1.0f ) {
			LoadAudioClip( fileName );

			// Fades out any current loop on the channel, then fades the new clip in; this is
			// ignored while another fade on that channel runs.
			StartCoroutine( FadeStopAndPlay( fadeinDuration, fadeoutDuration, loopAudioSources[channel], audioClips[fileName], channel ) );
		}

		// ループ再生を停止
		public void StopLoopPlay( int channel, float fadeoutDuration = 1.0f ) {
			// すでに何も再生していない場合
			if( !IsLoopPlaying( channel ) ) {
				return;
			}

			// A null next clip makes the coroutine only fade out and stop.
			StartCoroutine( FadeStopAndPlay( 0.0f, fadeoutDuration, loopAudioSources[channel], null, channel ) );
		}

		// 再生中かどうか？
		public bool IsPlaying( int channel ) {
			// A nonzero playback time also counts, so a paused source reads as playing.
			return(audioSources[channel].isPlaying || audioSources[channel].time > 0.0f);
		}

		// ループ再生中かどうか？
		public bool IsLoopPlaying( int channel ) {
			return(loopAudioSources[channel].isPlaying || loopAudioSources[channel].time > 0.0f);
		}

		// AudioClipをロード
		public bool LoadAudioClip( string fileName ) {
			// StartCoroutine runs the loader at once up to its first yield, and it has none before
			// Resources.Load, so the cache is filled before the check below.
			StartCoroutine( SyncLoadAudioClip( fileName ) );

			if (audioClips.ContainsKey(fileName)) {
				return true;
			}
			else {
				return false;
			}
		}

		// AudioClipをStop & Unload
		public void StopAndUnloadAudioClip() {
			// Clipを解放
			foreach( var source in audioSources ) {
				source.clip = null;
			}
			for( int i = 0; i < this.loopAudioSources.Length; ++i ) {
				// 再生中のBGM音源を停止
				if( IsLoopPlaying( i ) ) {
					// With a zero fade-out, the coroutine stops the source at once, inside this
					// call.
					StopLoopPlay( i, 0 );
				}

				loopAudioSources[i].clip = null;
			}

			// プロジェクト中で利用していないClipをUnloadする
			List<string> keys = new List<string>( audioClips.Keys );

			foreach( var key in keys ) {
				bool unload = true;
				foreach(var item in preLoadClipFileName) {
					if(key == item) {
						unload = false;
						break;
					}
				}

				// アンロード
				if( unload && audioClips[key] ) {
					audioClips[key].UnloadAudioData();
					audioClips.Remove( key );
				}
			}

			audioStopRequests.Clear( );

			// 今の一個も利用されていないになったアセットを解放してもらうように促す
			Resources.UnloadUnusedAssets();
		}

		public void SetupParam() {

		}

		/// <summary>
		/// Mute overrides the master volume without changing it, so unmuting restores the old
		/// level.
		/// </summary>
		private float GetSEVolume() {
			if( this.isMute ) {
				return 0.0f;
			}
			return this.seMasterVolume;
		}

		private void UpdateVolume() {
			for( int i = 0; i < ChannelNum; i++ ) {
				this.audioSources[i].volume = this.GetSEVolume();
			}

			for( int i = 0; i < LoopChannelNum; i++ ) {
				// Example: a master volume of 0.8 and a fade rate of 0.5 give a loop volume of
				// 0.4.
				this.loopAudioSources[i].volume = this.GetSEVolume() * this.loopAudioVolumeFadeRate[i];
			}
		}

		private void UpdatePitch() {
			for( int i = 0; i<ChannelNum; i++ ) {
				// Pitch is forced back to 1 on every frame, so any pitch set elsewhere lasts at
				// most one frame.
				this.audioSources[i].pitch = 1.0f;
			}

			for( int i = 0; i<LoopChannelNum; i++ ) {
				this.loopAudioSources[i].pitch = 1.0f;
			}
		}

		// AudioSourceで再生するAudioClipを切り替え
		private IEnumerator FadeStopAndPlay(float fadeInDuration, float fadeOutDuration,
									AudioSource audioSource, AudioClip nextClip, int channel ) {
			{
				// 停止対象かのキーを算出
				int hash = audioSource.GetHashCode();

				// 二回目移行のリクエストは無視
				if( audioStopRequests.Contains( hash ) ) {
					// A second request on a source that is already fading ends here without any
					// effect.
					yield break;
				}

				// 要求登録
				audioStopRequests.Add( hash );
			}
        
			// 何か音を鳴らしていたらフェードアウト
			if ( this.IsLoopPlaying( channel ) ) {
				// ループ再生の場合は、チャンネルが有効になっている
				if( 0 <= channel ) {
					// The fade starts from the current rate, so a loop that was interrupted while
					// fading in fades out from its partial volume.
					float currentTime = 0;
					float firstVol = this.loopAudioVolumeFadeRate[channel];
					while (fadeOutDuration > currentTime) {
						// Unscaled time, so the fade lasts its seconds whatever the time scale.
						currentTime += Time.unscaledDeltaTime;
						// Example: a start rate of 1 and a 1-second fade give 0.75 after 0.25
						// seconds; the clamp keeps the last step at 0.
						this.loopAudioVolumeFadeRate[channel] = Mathf.Clamp01( firstVol * ( fadeOutDuration - currentTime ) / fadeOutDuration );
						yield return null;
					}
				}

				audioSource.Stop();
			}
			
			if( null == nextClip ) {
				// Releases the source so later requests on it are accepted.
				audioStopRequests.Remove( audioSource.GetHashCode() );
				yield break;
			}

			// Clipを差し替え、フェードイン
			audioSource.clip = nextClip;
			// Set on every play, so a one-shot setting can't carry over to a loop channel.
			audioSource.loop = true; // 強制的にループ設定
			audioSource.Play ();

			// Audioクリップをループ指定してプレイしていた時
			if( 0 <= channel ) {
				float currentTime = 0;
				while ( fadeInDuration > currentTime ) {
					currentTime += Time.unscaledDeltaTime;
					// Example: with a 2-second fade-in, the rate is 0.5 after 1 second.
					this.loopAudioVolumeFadeRate[channel] = Mathf.Clamp01( currentTime / fadeInDuration );
					yield return null;
				}

				// Sets the final value exactly, since the loop can exit below 1.
				this.loopAudioVolumeFadeRate[channel] = 1.0f;
			}
			audioStopRequests.Remove( audioSource.GetHashCode() );
		}

		// AudioClipをロード
		private IEnumerator SyncLoadAudioClip( string fileName ) {

			// ロード済みかのチェック
			if (audioClips.ContainsKey(fileName)) {
				yield break;
			}

			// ロード
			stringBuilder.Length = 0;
			// Builds the Resources path, so "hit" becomes "Audios/SE/hit".
			stringBuilder.AppendFormat( "{0:s}{1:s}", SEDir, fileName );
			
			// Resources.Load returns null when nothing is found at the path, and the cast leaves
			// it null.
			AudioClip clip = (AudioClip)Resources.Load( stringBuilder.ToString( ) );

			if( clip != null ) {
				// Only clips that were found are cached, so lookups for missing files fail later
				// in the play methods.
				audioClips.Add( fileName, clip );
			}
			yield break;
		}

		protected override void Awake() {

			// The base call may destroy this object as a duplicate singleton; setup below still
			// runs on it.
			base.Awake();

			// プリロードするSEの読み込み
			GameObject go = new GameObject("AudioSource", new System.Type[]{typeof(AudioSource)});
			for( int l = 0; l < SEPlayer.ChannelNum; l++ ) {
				// Clones are parented to this object, so they survive scene loads along with it.
				GameObject g = GameObject.Instantiate( go, this.transform );
				this.audioSources[l] = g.GetComponent<AudioSource>( );
				this.audioSources[l].volume = this.GetSEVolume( );
				this.audioSources[l].loop = false;
			}

			for( int l = 0; l < SEPlayer.LoopChannelNum; l++ ) {
				GameObject g = GameObject.Instantiate( go, this.transform );
				this.loopAudioSources[l] = g.GetComponent<AudioSource>( );
				this.loopAudioSources[l].volume = this.GetSEVolume( );
				this.loopAudioSources[l].loop = true;
				// Loop channels start at full fade rate, so a loop plays at master volume unless a
				// fade changes it.
				this.loopAudioVolumeFadeRate[l] = 1.0f;
			}

			GameObject.DestroyImmediate( go );

			// Loads the clips to keep cached; each load finishes inside LoadAudioClip.
			foreach (var item in preLoadClipFileName) {
				LoadAudioClip(item);
			}

			audioStopRequests.Clear( );
		}

		private void Start() {

			// Copies the saved SE volume into the master volume at Start; later changes are not
			// written back here.
			var saveLoadManager = GameData.Instance.GetSaveLoadManager();
			SaveData saveData = saveLoadManager.GetSaveData;
			this.SEMasterVolume = saveData.seVolume;

		}

		private void Update() {
			// Volume is applied every frame so mute, master volume and fade changes all reach the
			// sources.
			this.UpdateVolume();
			this.UpdatePitch();
		}

	}
}
