/*
 * Plays background music on two AudioSource channels that cross-fade. Play fades out the channel
 * heard now, loads the requested clip from Resources, fades it in on the other channel and flips
 * nextChannel, so after each accepted Play the channel heard is 1 - nextChannel. The fade
 * coroutines change only a per-channel rate from 0 to 1, and Update multiplies that rate by the
 * master volume, or by 0 when muted, every frame. Loaded clips are cached by file name. After each
 * wait, the load and fade-in coroutines check currentClipName and nextChannel, so a later Play or
 * Stop overrides an earlier request that is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelvaBex.CalnoTor;
using System.Text;

namespace TelvaBex
{
    public class BGMPlayer : SingletonMonoBehaviour<BGMPlayer>
    {
        /// <summary>
        /// Prefix joined to the file name to form the Resources path, e.g. "Audios/BGM/" + "X"
        /// gives "Audios/BGM/X".
        /// </summary>
        private static readonly string BGMDir = "Audios/BGM/";
        /// <summary>
        /// The channel swap is written as 1 - n, which only alternates correctly for exactly two
        /// channels.
        /// </summary>
        private static readonly int ChannelNum = 2;

        [SerializeField]
        private string[] preLoadClipFileName;

        /// <summary>
        /// Created as children in Awake; indexed by channel number 0 or 1.
        /// </summary>
        private AudioSource[] audioSources = new AudioSource[ChannelNum];
        /// <summary>
        /// Per-channel multiplier in 0..1 that the fade coroutines write and UpdateVolume reads; it
        /// is separate from the master volume so that fades and volume changes combine.
        /// </summary>
        private float[] audioVolumeFadeRate = new float[ChannelNum];
        /// <summary>
        /// Channel that the next Play fills; 1 - nextChannel is the channel that is playing or
        /// about to play.
        /// </summary>
        private int nextChannel;

        /// <summary>
        /// One handle per direction, so that starting a new fade can stop the previous one of the
        /// same kind.
        /// </summary>
        private Coroutine fadeInCoroutine;
        private Coroutine fadeOutCoroutine;

        /// <summary>
        /// Keyed by the file name exactly as passed to Play or LoadAudioClip, not by the full
        /// Resources path.
        /// </summary>
        private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();

        /// <summary>
        /// Set as soon as Play accepts a request, before its clip loads; empty means stopped, and
        /// pending coroutines treat empty as a cancel.
        /// </summary>
        private string currentClipName = string.Empty;
        /// <summary>
        /// Applied every frame through UpdateVolume; the setter stores any value without clamping.
        /// </summary>
        private float masterVolume = 1.0f;
        private bool isMute = false;
        private StringBuilder stringBuilder = new StringBuilder();
        

        //  プロパティ
        //==================================================================
        #region プロパティ

        public float MasterVolume
        {
            get
            {
                return masterVolume;
            }
            set
            {
                if(masterVolume != value)
                {
                    masterVolume = value;
                }
            }
        }

        public bool IsMute
        {
            get
            {
                return isMute;
            }
            set
            {
                if(isMute != value)
                {
                    isMute = value;
                }
            }
        }

        /// <summary>
        /// Holds the name of the last accepted request, even while that clip is still loading or
        /// waiting out its fade-in delay.
        /// </summary>
        public string CurrentClipName
        {
            get { return currentClipName; }
        }

        #endregion

        //  メソッド
        //==================================================================
        
        // 起動時に通信などを待つ場合はチャンネルを初期化が必要
        public void SetupParam()
        {
            // After this, the next Play loads into channel 0 and treats channel 1 as the channel
            // heard now.
            nextChannel = 0;
        }

        //==================================================================
        public void Play(
                string fileName, 
                float fadeinDuration = 1.0f, 
                float fadeoutDuration = 1.0f, 
                float fadeinDelay = 1.0f,
                bool isLoop = true)
        {
            // A repeat of the current name is ignored, even while that clip is still loading or
            // fading in.
            if(currentClipName == fileName)
            {
                return;
            }

            // フェードアウトする方のチャンネル（今鳴っているBGMの方）
            int clipChannel = 1 - nextChannel;

            // 今鳴ってるBGMをフェードアウトさせる。
            // この時点で?->2->1の順番で鳴っているので2が登場する直前。
            if(audioSources[clipChannel] != null && audioSources[clipChannel].isPlaying)
            {
                // A fade-out still running belongs to the other channel, which is nextChannel. For
                // example, after A then B, a fast third Play C finds channel 0 still fading A out;
                // stopping channel 0 here frees it, so the check below lets C load into it.
                if(fadeOutCoroutine != null)
                {
                    audioSources[nextChannel].Stop();
                    StopCoroutine(fadeOutCoroutine);
                    fadeOutCoroutine = null;
                }
                // The fade-out starts from that channel's current rate, so cutting into a fade-in
                // continues down from its present level.
                fadeOutCoroutine = StartCoroutine(Fadeout(fadeoutDuration, clipChannel));
            }
            else
            {
                // Nothing is heard, so the new clip starts without waiting for a fade-out.
                fadeinDelay = 0;
            }


            // nextChannelの方にBGMが割り当てられていたら、作業がかち合うので後発を無視する
            if(audioSources[nextChannel].isPlaying)
            {
                // The request is dropped here after any fade-out has begun: nothing loads, and
                // nextChannel and currentClipName keep their old values.
                return;
            }


            // フェードインする方のチャンネル
            //（delayしてるからeditor上ではまだisPlayingにはなってない）
            StartCoroutine(AsyncLoadAndPlayAudio(fileName, fadeinDuration, fadeinDelay, nextChannel, isLoop));

            // After the flip, the channel just given the new clip is 1 - nextChannel, which
            // IsPlaying, Stop and the stale-request checks read.
            nextChannel = 1 - nextChannel;

            // Set before loading finishes; AsyncLoadAndPlayAudio compares this value with its own
            // file name afterwards.
            currentClipName = fileName;
        }

        //==================================================================
        public void Stop(float fadeoutDuration = 1.0f)
        {
            // フェードアウトする方のチャンネル（今鳴っているBGMの方）
            int clipChannel = 1 - nextChannel;
            if(audioSources[clipChannel].isPlaying)
            {
                if(fadeOutCoroutine != null)
                {
                    audioSources[nextChannel].Stop();
                    StopCoroutine(fadeOutCoroutine);
                    fadeOutCoroutine = null;
                }
                fadeOutCoroutine = StartCoroutine(Fadeout(fadeoutDuration, clipChannel));
            }

            // Clearing the name cancels a pending fade-in or load and lets the same clip be
            // requested again.
            currentClipName = string.Empty;
        }

        //==================================================================
        // BGM再生中かどうかの判断用。Coroutineが動いてるかどうかではない。
        public bool IsPlaying()
        {
            int clipChannel = 1 - nextChannel;
            // Reads false while the newest clip is still loading or in its fade-in delay.
            return audioSources[clipChannel].isPlaying;
        }

        //==================================================================
        public bool IsLoopPlaying()
        {
            int clipChannel = 1 - nextChannel;
            // Awake sets loop to true, so this reads true before any clip has been played.
            return audioSources[clipChannel].loop;
        }

        //==================================================================
        public bool IsLoadedAudioClip(string fileName)
        {
            // True only after a load has finished with an AudioClip; a load that is still running
            // reads false.
            return audioClips.ContainsKey(fileName);
        }

        //==================================================================
        public void LoadAudioClip(string fileName)
        {
            // Fire-and-forget; the clip appears in the cache only once the coroutine completes.
            StartCoroutine(AsyncLoadAudioClip(fileName));
        }


        //==================================================================
        // --- Internal Methods --- 
        //==================================================================
        
        private float GetVolume()
        {
            // Mute overrides the level without changing masterVolume, so unmuting restores the
            // previous level.
            if(isMute)
            {
                return 0.0f;
            }

            return MasterVolume;
        }

        private void UpdateVolume()
        {
            for(int i = 0; i < ChannelNum; ++i)
            {
                // For example, a fade rate of 0.5 and a master volume of 0.8 give 0.4.
                audioSources[i].volume = audioVolumeFadeRate[i] * GetVolume();
            }
        }

        private void UpdatePitch()
        {
            for(int i = 0; i < ChannelNum; ++i)
            {
                // Pitch is forced back to 1 every frame, so a pitch set on these sources elsewhere
                // lasts at most one frame.
                audioSources[i].pitch = 1.0f;
            }
        }

        //==================================================================
        // BGMをフェードアウトさせる
        private IEnumerator Fadeout(float duration, int channel)
        {
            float currentTime = 0;
            float firstVol = audioVolumeFadeRate[channel];
            // For example, firstVol 1 and duration 2: after 0.5 s the rate is 1 × 1.5 / 2 = 0.75.
            // With a duration of 0 the loop is skipped and the source stops at once.
            while(duration > currentTime)
            {
                currentTime += Time.unscaledDeltaTime;
                // Linear from the starting rate down to 0 over duration seconds of unscaled
                // time, so a paused game still fades.
                audioVolumeFadeRate[channel] = Mathf.Clamp01(firstVol * (duration - currentTime) / duration);
                yield return null;
            }

            // Reached only when the loop finishes; when the coroutine is stopped early, the caller
            // stops the source itself, as Play and Stop do.
            audioSources[channel].Stop();
        }

        //==================================================================
        private IEnumerator Fadein(float duration, float delay, int channel)
        {
            // WaitForSeconds counts scaled time, so a timeScale of 0 holds the delay, while the
            // fade below uses unscaled time.
            yield return new WaitForSeconds(delay);

            // A Play or Stop made during the delay replaces this start.
            if(channel != 1 - nextChannel || currentClipName == string.Empty)
            {
                yield break;
            }

            audioSources[channel].Play();

            float currentTime = 0;
            while(duration > currentTime)
            {
                currentTime += Time.unscaledDeltaTime;
                // For example, duration 1: after 0.25 s the rate is 0.25. With a duration of 0 the
                // loop is skipped and the rate is set to 1 below.
                audioVolumeFadeRate[channel] = Mathf.Clamp01((currentTime) / duration);
                yield return null;
            }

            // 最終値を抑えておく
            audioVolumeFadeRate[channel] = 1.0f;
        }

        //==================================================================
        private IEnumerator AsyncLoadAndPlayAudio(string fileName, float duration, float delay, int channel, bool isLoop)
        {
            // Returns at once when the clip is already cached.
            yield return StartCoroutine(AsyncLoadAudioClip(fileName));

            // A later Play or a Stop made while this clip loaded replaces the request.
            if(currentClipName != fileName || channel != 1 - nextChannel)
            {
                yield break;
            }

            // 前の処理が完全に終わってないのにフェードインの処理を前に進めるとボリュームが高い状態で始まったりするので
            // そうならないように前の処理を止める
            if(fadeInCoroutine != null)
            {
                StopCoroutine(fadeInCoroutine);
                fadeInCoroutine = null;
            }

            // If the load found no AudioClip, the name is absent from the cache and this lookup
            // throws KeyNotFoundException, ending the coroutine.
            audioSources[channel].clip = audioClips[fileName];
            audioSources[channel].loop = isLoop;
            // The handle is kept so that the next load can stop this fade-in.
            fadeInCoroutine = StartCoroutine(Fadein(duration, delay, channel));
        }

        //==================================================================
        private IEnumerator AsyncLoadAudioClip(string fileName)
        {
            // Two loads of one uncached name may overlap; both store the clip under its name.
            if(IsLoadedAudioClip(fileName))
            {
                yield break;
            }

            // The shared builder is filled and read before the first yield, so overlapping loads
            // do not mix their paths.
            stringBuilder.Length = 0; 
            // The ":s" specifier has no effect on string arguments, so this is plain
            // concatenation.
            stringBuilder.AppendFormat("{0:s}{1:s}", BGMDir, fileName);

            ResourceRequest resReq = Resources.LoadAsync(stringBuilder.ToString());
            // Polls once per frame until Resources finishes the request.
            while(!resReq.isDone)
            {
                yield return null;
            }

            var clip = resReq.asset as AudioClip;
            // A missing asset, or one that is not an AudioClip, leaves the cache unchanged without
            // any error.
            if(clip != null)
            {
                audioClips[fileName] = clip;
            }
        }

        //==================================================================
        protected override void Awake()
        {
            base.Awake();

            // A template with an AudioSource is cloned under this object once per channel and then
            // destroyed, so only the clones remain.
            var acGO = new GameObject("AudioSource", typeof(AudioSource));

            for(int i = 0; i < ChannelNum; ++i)
            {
                var go = GameObject.Instantiate(acGO, this.transform);        
                audioSources[i] = go.GetComponent<AudioSource>();
                // Uses the default master volume; Start replaces it with the saved value.
                audioSources[i].volume = GetVolume();
                audioSources[i].loop = true;
                audioVolumeFadeRate[i] = 1.0f;
            }
            GameObject.DestroyImmediate(acGO);

            // Starts one asynchronous load per name configured in the inspector; these names are
            // also exempt from UnloadUnusedAudioClip.
            foreach(var fileName in preLoadClipFileName)
            {
                LoadAudioClip(fileName);
            }
        }

        void Start()
        {
            var gameData = SingletonMonoBehaviour<GameData>.Instance;
            var saveLoadManager = gameData.GetSaveLoadManager();
            var saveData = saveLoadManager.GetSaveData;

            // Restores the saved BGM level; SaveData.ApplyData copies MasterVolume back when
            // saving.
            MasterVolume = saveData.bgmVolume;
        }

        //==================================================================
        private void Update()
        {
            // Volume is recomputed every frame from the fade rates written by the coroutines.
            UpdateVolume();
            UpdatePitch();
        }
        
        //==================================================================
        //  不要なAudioClipを開放する
        //==================================================================
        public void UnloadUnusedAudioClip()
        {
            // たまにAudioClip.dataReadyがtrueままresource.UnloadUnusedAssetまで走ると残り続けるので、以下の対応を行う
            // 1.ディクショナリを削除していないAudioClipで検索しループさせて各AudioClipのUnloadAudioData()を実行してdataReadyをfalseに変更
            // 2.ディクショナリから削除してしまう

            var keys = new List<string>(audioClips.Keys);

            // Iterates over a copy of the keys because entries are removed inside the loop, which
            // would break enumeration of the dictionary itself.
            foreach (var key in keys)
            {
                // 再生中のものは除外
                bool isChecked = false;

                // 再生中のAudioSourceをチェック
                for(int i = 0; i < audioSources.Length; i++)
                {
                    // Compares against the clip assigned to each channel, playing or not; a
                    // stopped source keeps its clip, so the last clip on each channel is kept.
                    if(audioClips[key] == audioSources[i].clip)
                    {
                        isChecked = true;
                        break;
                    }
                }
                // 起動時プリロードのものは除外
                for(int i = 0; i < preLoadClipFileName.Length; i++)
                {
                    if(key == preLoadClipFileName[i])
                    {
                        isChecked = true;
                        break;
                    }
                }

                if(isChecked == false)
                {
                    // A destroyed clip tests false and stays in the dictionary.
                    if(audioClips[key])
                    {
                        audioClips[key].UnloadAudioData();
                        audioClips.Remove(key);
                    }
                }
            }

            // Called after the entries are dropped so the assets are no longer referenced; the
            // returned operation is not awaited.
            Resources.UnloadUnusedAssets();
        }
    }
}
