/*
 * Builds and runs the stage-select screen. On Start it plays the entry timeline, creates one
 * button per stage in the scroll content, and scrolls to the last selected stage. It then wires
 * the menu buttons and subscribes to the interstitial ad events. The sceneAnimation flag gates
 * every click: it is set while a timeline or option tween runs and cleared by
 * TimeLineAnimationWait or AnimationComplete, so input during those is ignored. Scene changes go
 * through OnClickSceneLoad, which plays the exit timeline and then swaps scenes via SceneStacker.
 * A stage click may first show an interstitial ad and wait on GameData.IsPlayingAd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Playables;
using System;

namespace TelvaBex.CalnoTor
{
    /// <summary>
    /// モード選択画面の制御
    /// </summary>
    public class ModeSelectionControl : MonoBehaviour
    {
        /// <summary>
        /// Colors are handed out in turn, so stage i gets buttonColor[i % Length]; the array needs
        /// at least one entry or the first lookup in Start is out of range.
        /// </summary>
        [SerializeField]
        private UnityEngine.Color[] buttonColor;//ステージボタンに順番に設定する色

        [SerializeField]
        private Button laboButton;

        [SerializeField]
        private Button titleButton;

        [SerializeField]
        private GameObject stageButton;//ステージ選択ボタン

        [SerializeField]
        private GameObject spaceObject;// 空白用のオブジェクト

        [SerializeField]
        private Transform content;//Scroll ViewのContent

        /// <summary>
        /// Not a width and height: x is the local Y of the button for even-indexed stages and y for
        /// odd ones, so with the defaults stage 0 sits at +64, stage 1 at -64, stage 2 at +64,
        /// giving the zigzag.
        /// </summary>
        [SerializeField]
        private Vector2 buttonLength = new Vector2(64.0f, -64.0f);//ボタンの高さ調整値

        /// <summary>
        /// Same even/odd rule as buttonLength: even stages put the clear badge at Y 192, odd stages
        /// at Y 30, both at X clearBatchX.
        /// </summary>
        [SerializeField]
        private Vector2 clearBatchLength = new Vector2(192.0f, 30.0f);//クリア回数表示の高さ調整値

        [SerializeField]
        private float clearBatchX = 64.0f;//クリアランク表示のX座標

        /// <summary>
        /// A spacer is created before stages 0, spaceCount, 2*spaceCount, and so on; it must not be
        /// zero, since Start takes i % spaceCount.
        /// </summary>
        [SerializeField]
        private int spaceCount = 10; //空白を挟む間隔


        /// <summary>
        /// Each entry slides along local X when the option menu toggles, to the target computed in
        /// OnclickOptionButton.
        /// </summary>
        [SerializeField]
        private RectTransform[] moveRectObjects = null; //オプションを展開した時移動するオブジェクトのトランスフォーム

        [SerializeField]
        private CanvasGroup canvasGroup = null;

        [SerializeField]
        private float animationSpeed = 1.0f; //　オプションアニメーション展開時間

        /// <summary>
        /// Object i opens to buttonInterval * (i + 1), so with -100 the targets are -100, -200,
        /// -300.
        /// </summary>
        [SerializeField]
        private float buttonInterval = -100.0f; //ボタンの間隔

        /// <summary>
        /// Closed X shared by every object in moveRectObjects.
        /// </summary>
        [SerializeField]
        private float defaultLength = -18.0f; //オプション画面を開いていない時の位置(これだけ外に)            



        [SerializeField]
        private Button optionButton = null;

        [SerializeField]
        private Button soundButton = null;

        [SerializeField]
        private Button informationButton = null;

        [SerializeField]
        private Sprite[] soundSprites = null; // サウンドボタンスプライト

        [SerializeField]
        private Image soundImage = null;

        [SerializeField]
        private RectTransform contentrect = null;// ContentのRectTransformコンポーネント

        /// <summary>
        /// Start sets the content X to SelectStageNumber * stageSpaceLength + chapter *
        /// chapterSpaceLength. For stage 12 with capterCount 10: chapter 1, so 12 * -220 + 1 * -340
        /// = -2980.
        /// </summary>
        [SerializeField]
        private float stageSpaceLength = -220.0f; // ステージ1つ分のスクロール量

        [SerializeField]
        private float chapterSpaceLength = -340.0f;// チャプター1つ分の追加スクロール量

        /// <summary>
        /// Used only for the scroll offset; it lines up with the spacers only when it equals
        /// spaceCount.
        /// </summary>
        [SerializeField]
        private int capterCount = 10;// 1チャプターのステージ数


        [SerializeField]
        private PlayableDirector playableDirectorTo = null; // 画面右遷移アニメーション

        [SerializeField]
        private PlayableDirector playableDirectorFrom = null; //　画面左遷移アニメーション

        /// <summary>
        /// Taken from the singleton in Start; the handlers added there are removed again in
        /// OnDestroy.
        /// </summary>
        private AdfurikunMovieInterstitialUtility interstitialUtility; // インタースティシャル(動画広告)　用コンポーネント

        /// <summary>
        /// Flipped on every accepted option click and picks the open or closed target for the slide
        /// and alpha tweens.
        /// </summary>
        private bool onOptions = false; // オプション画面表示フラグ
        /// <summary>
        /// True from the start of an entry/exit timeline or option slide until its wait or
        /// completion callback clears it.
        /// </summary>
        private bool sceneAnimation = false; // シーン移動時のアニメーション判断用フラグ

        /// <summary>
        /// 最初に呼ばれる関数
        /// </summary>
        private void Start()
        {
            // シーンアニメーション中
            sceneAnimation = true;

            // シーンアニメーション開始
            playableDirectorFrom.Play();

            // シーンアニメーション時間だけ後にアニメーションのフラグ切り替え
            StartCoroutine(TimeLineAnimationWait((float)playableDirectorFrom.duration));

            // ステージの「LIST」を参照
            var stageListData = SingletonMonoBehaviour<GameData>.Instance.StageExcelDataList.list;
            // ボタンカラーの数
            int arrayCount = buttonColor.Length;
            // Index into buttonColor, wrapped back to 0 at the end of the loop body.
            int colorCount = 0;


            // すべてのステージ数分ループ
            for (int i = 0; i < stageListData.Count; i++)
            {
                // 一定ステージ数のたびに空白を挟む(チャプター表示用)
                if (i % spaceCount == 0)
                {
                    // The spacer goes in before the stage button, so it separates chapters in the
                    // scroll content.
                    Instantiate(spaceObject, content);
                }

                // はしごの形にするために片方は右、もう片方は左に調整する
                int checkCount = i % 2;

                // インスタンス化して参照を取る
                StageSelectButtonNode button = Instantiate(stageButton, content).GetComponent<StageSelectButtonNode>();

                // checkCount 0 means an even index, taking buttonLength.x.
                float buttonPositionY = checkCount == 0 ? buttonLength.x : buttonLength.y;
                // ボタンの座標を調整
                button.StageButton.gameObject.transform.localPosition = new Vector3(0.0f, buttonPositionY, 0.0f);

                // Even-indexed stages take clearBatchLength.x, odd ones clearBatchLength.y.
                float batchPositionY = checkCount == 0 ? clearBatchLength.x : clearBatchLength.y;
                // クリア回数を表示してる座標を調整
                button.ClearBatchObject.transform.localPosition = new Vector3(clearBatchX, batchPositionY, 0.0f);


                // A fresh local per iteration: the for-loop variable i is one shared variable, so
                // capturing it in the listener lambda would hand every button the final count.
                int stageNumber = i;
                bool releaseFlag = true; // 解放フラグ
                bool clearBatchFlag = false; // ゲームクリア回数フラグ



                // 最初のステージは常に解放、それ以外はチュートリアル中なら未解放、通常時は解放フラグを参照
                if (stageNumber != 0)
                {
                    // Tutorial mode locks every stage but stage 0; otherwise the stage row's own
                    // flag decides.
                    releaseFlag = SingletonMonoBehaviour<GameData>.Instance.IsTutorial ? false : stageListData[i].stageReleaseFlag;
                }
                // The clear badge flag comes from the data row as is, whatever the tutorial state.
                clearBatchFlag = stageListData[i].stageClearBatchFlag;

                // ボタンに表示する情報を設定する(ステージ番号、色、解放フラグ、回数フラグ)
                button.CreateStageButtonNode(stageNumber, stageListData[i].stageDatas.Count, buttonColor[colorCount], releaseFlag, clearBatchFlag);
                // OnClickStageButton関数に飛ばす
                button.StageButton.onClick.AddListener(() => { OnClickStageButton(stageNumber); });

                // With three colors, stages 0, 1, 2, 3 get colors 0, 1, 2, 0.
                colorCount++;
                if (colorCount >= arrayCount)
                {
                    colorCount = 0;
                }
            }
            // 選択しているステージのチャプター
            int chapter = SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber / capterCount;
            // 選択しているステージの座標を調整
            float contentPosition = SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber * stageSpaceLength + chapter * chapterSpaceLength;

            // anchoredPosition returns a Vector2 copy, so X is changed on the copy and the whole
            // value written back.
            Vector2 pos = contentrect.anchoredPosition;
            pos.x = contentPosition;
            contentrect.anchoredPosition = pos;


            // 音のステートでスプライトを切り替え
            SetSoundSprite();

            //　ラボボタン
            laboButton.onClick.AddListener(OnClickLaboButton);

            // オプションボタン
            optionButton.onClick.AddListener(OnclickOptionButton);

            // サウンドボタン
            soundButton.onClick.AddListener(OnClickSoundButton);

            // Infomationボタン
            informationButton.onClick.AddListener(OnClickInformationButton);

            // Titleボタン
            titleButton.onClick.AddListener(OnClickTitleButton);

        

    

            // チュートリアルのとき
            if (SingletonMonoBehaviour<GameData>.Instance.IsTutorial)
            {
                // ラボボタン非表示
                laboButton.gameObject.SetActive(false);
            }

            // インタースティシャル(動画広告)　用コンポーネントを参照
            interstitialUtility = AdfurikunMovieInterstitialUtility.instance;

            // 必要な時間読み込みが完了した時の通知関数を追加
            interstitialUtility.onPrepareSuccess += this.MovieInterstitialOnPrepareSuccess;

            // 広告再生が開始することを通知する関数を追加
            interstitialUtility.onStartPlaying += this.MovieInterstitialOnStartPlaying;

            // 最後まで広告再生できた場合の通知関数を追加
            interstitialUtility.onFinishPlaying += this.MovieInterstitialOnFinishedPlaying;

            // 広告再生に失敗した場合の通知関数を追加
            interstitialUtility.onFailedPlaying += this.MovieInterstitialOnFailedPlaying;

            // 広告を閉じた場合の通知関数を追加
            interstitialUtility.onCloseAd += this.MovieInterstitialOnCloseAd;
        }

        /// <summary>
        /// オブジェクトの破棄
        /// </summary>
        private void OnDestroy()
        {
            //=======================インタースティシャル（動画広告）============================
            // 必要な時間読み込みが完了した時の通知関数を削除
            interstitialUtility.onPrepareSuccess -= this.MovieInterstitialOnPrepareSuccess;

            // 広告再生が開始することを通知する関数を削除
            interstitialUtility.onStartPlaying -= this.MovieInterstitialOnStartPlaying;

            // 最後まで広告再生できた場合の通知関数を削除
            interstitialUtility.onFinishPlaying -= this.MovieInterstitialOnFinishedPlaying;

            // 広告再生に失敗した場合の通知関数を削除
            interstitialUtility.onFailedPlaying -= this.MovieInterstitialOnFailedPlaying;

            // 広告を閉じた場合の通知関数を削除
            interstitialUtility.onCloseAd -= this.MovieInterstitialOnCloseAd;
        }

        /// <summary>
        /// タイトルボタンを押した時
        /// </summary>
        private void OnClickTitleButton()
        {
            // タイトルシーンに移行
            OnClickSceneLoad("Title");
        }

        /// <summary>
        /// ステージボタンを押した時
        /// </summary>
        /// <param name="i">ステージ番号</param>
        private void OnClickStageButton(int i)
        {

            // Clicks during any scene or option animation are dropped, including the ad counter
            // increment.
            if (sceneAnimation == false)
            {

                //=======================インタースティシャル（動画広告）============================

                // 広告再生条件よし
                SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount++;
                // The counter rises on every accepted stage click, whether or not an ad is ready.
                if (interstitialUtility.isPreparedMovieInterstitial())
                {
                    // Equality, not a threshold: the ad plays only on the click where the counter
                    // equals InterstitialAdPlayCount and an ad is loaded; with a play count of 3,
                    // it is the third click.
                    if (SingletonMonoBehaviour<GameData>.Instance.InterstitialAdCount == SingletonMonoBehaviour<GameData>.Instance.InterstitialAdPlayCount)
                    {
                        // ゲーム中挟むコルーチンスタート
                        StartCoroutine(MovieInterstitialWait("Game"));
                    }
                    else
                    {
                        // Counter not at the play count: go straight to the game.
                        OnClickSceneLoad("Game");
                    }
                }
                else
                {
                    // No ad loaded: go straight to the game.
                    OnClickSceneLoad("Game");
                }

           
                // Set in the same frame as the click, before the delayed PopScene/PushScene in
                // either path runs.
                SingletonMonoBehaviour<GameData>.Instance.SelectStageNumber = i;
            }
        }

        /// <summary>
        /// ラボボタンを押した時
        /// </summary>
        private void OnClickLaboButton()
        {
            // ラボシーンに移行
            OnClickSceneLoad("Laboratory");
        }


        /// <summary>
        /// Informationボタンを押した時
        /// </summary>
        private void OnClickInformationButton()
        {
            // クレジットシーンに移行
            OnClickSceneLoad("Credit");
        }

        /// <summary>
        /// ボタン押した時のシーン移動用関数
        /// </summary>
        /// <param name="sceneName"></param>
        private void OnClickSceneLoad(string sceneName)
        {
            // シーン移動中ボタン押せないように調整
            if (sceneAnimation == false)
            {
                // SE再生
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

                // シーンアニメーション中
                sceneAnimation = true;

                // シーンアニメーション前に再生
                playableDirectorTo.Play();

                // シーンアニメーション時間の後にシーン移動用関数へ
                StartCoroutine(TimeLineAnimationWait((float)playableDirectorTo.duration, sceneName));
            }
        }

        /// <summary>
        /// 画面遷移アニメーションの時間分の関数
        /// </summary>
        /// <param name="playTime">アニメーションの時間</param>
        /// <param name="scenePath">動かしたいシーンのパス</param>
        /// <returns></returns>
        private IEnumerator TimeLineAnimationWait(float playTime, string scenePath = null)
        {
            // WaitForSeconds uses scaled time, so the wait follows Time.timeScale.
            yield return new WaitForSeconds(playTime);
            // Start passes no scene path, so after the entry timeline only the flag is cleared.
            if (scenePath != null)
            {
                // 現在のシーンを削除して次のシーンを表示する
                SingletonMonoBehaviour<SceneStacker>.Instance.PopScene();
                // Pop then push replaces the current scene on the stacker with the target.
                SingletonMonoBehaviour<SceneStacker>.Instance.PushScene(scenePath);
            }
            // アニメーションが終わったのでボタンを押せるようにする
            sceneAnimation = false;
        }



        /// <summary>
        /// Optionボタンを押した時
        /// </summary>
        private void OnclickOptionButton()
        {
            // The flag is set here and cleared when a slide sequence completes, so repeated taps
            // cannot start overlapping tweens.
            if (sceneAnimation == false)
            {

                // SE再生
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

                // シーンアニメーション中
                sceneAnimation = true;


                // オプション画面用フラグ逆転 true かfalse
                onOptions = !onOptions;

                // 画面移動させるボタンのトランスフォーム取得
                for (int i = 0; i < moveRectObjects.Length; i++)
                {
                    // ボタン位置
                    float buttonPosition = buttonInterval + buttonInterval * i;

                    // オプション画面を開いた時の調整値
                    float appearPosition = onOptions ? buttonPosition : defaultLength;

                    // オプション画面を開いた時の選択ボタンの透明度(通常の描画状態は1）
                    float endValue = onOptions ?  1.0f: 0f;

                    //	DOTween.Sequenceは、複数のTweenを順番に再生できる
                    Sequence seq = DOTween.Sequence();
                    // The ease is set on the whole sequence, so the single slide tween inside it
                    // runs at constant speed.
                    seq.SetEase(Ease.Linear);

                    // Appendは、対象のTweenを全体の最後に追加します
                    seq.Append(moveRectObjects[i].DOLocalMoveX(appearPosition, animationSpeed));

                    //Onxxは、指定したタイミングで コールバックの呼び出しを登録可能
                    seq.OnComplete(() => { AnimationComplete(seq); });

                    // ボタンカラー調整処理
                    DOTween.To(() => { return canvasGroup.alpha; }, (num) => { canvasGroup.alpha = num; }, endValue, animationSpeed);
                }
            }
        }

        /// <summary>
        /// 画面アニメーション後の処理
        /// </summary>
        /// <param name="sequence">画面移動用シーケンス</param>
        private void AnimationComplete(Sequence sequence)
        {
            // 画面移動終了
            sceneAnimation = false;
            // Every moved object's sequence calls this on completion; all share animationSpeed, so
            // the flag is cleared when the slides end.
            sequence.Complete();
        }



        /// <summary>
        /// サウンドボタンを押した時の処理
        /// </summary>
        private void OnClickSoundButton()
        {
            // SE状態 再生しているかしていないか
            {
                // Any volume within float tolerance of 1 becomes 0; any other value, such as 0.5,
                // becomes 1.
                float volume = SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume;
                volume = Mathf.Approximately(volume, 1.0f) ? 0.0f : 1.0f;
                SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume = volume;
            }

            // 音全体状態 再生しているかしていないか
            {
                // The BGM master volume is toggled on its own rule, so mismatched states stay
                // mismatched: SE 1 and BGM 0 become SE 0 and BGM 1.
                float volume = SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume;
                volume = Mathf.Approximately(volume, 1.0f) ? 0.0f : 1.0f;
                SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume = volume;
            }

            // SE再生
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(0, "ButtonTap");

            // The sprite is refreshed after both volumes change, so it reflects the new pair.
            SetSoundSprite();
        }

        /// <summary>
        /// サウンドボタンのスプライト制御用関数
        /// </summary>
        private void SetSoundSprite()
        {
            // SEのステートによってスプライトの切り替え
            // 音全体のステートによってスプライトの切り替え
            bool seIsOn = true;
            bool masterIsOn = true;
            {
                float volume = SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume;
                // seIsOn and masterIsOn are true when their volume is 1. soundSprites[0] shows
                // only when both are 1, every other mix shows soundSprites[1], and the array needs
                // two entries.
                seIsOn = Mathf.Approximately(volume, 1.0f);
            }
            {
                float volume = SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume;
                masterIsOn = Mathf.Approximately(volume, 1.0f);
            }

            // 最終的に判断するフラグ 音が出る状態かどうか
            soundImage.sprite = (seIsOn && masterIsOn) ? soundSprites[0] : soundSprites[1];

            if (seIsOn && masterIsOn)
            {
                // オブジェクトのサウンドをONにする
                soundImage.sprite = soundSprites[0];
            }
            else
            {
                // オブジェクトのサウンドをOFFにする
                soundImage.sprite = soundSprites[1];
            }
        }



        /// <summary>
        /// インタースティシャル（動画広告)再生までの処理
        /// </summary>
        /// <param name="scenePath"></param>
        /// <returns></returns>
        private IEnumerator MovieInterstitialWait( string scenePath = null)
        {
            // インタースティシャル再生開始
            interstitialUtility.playMovieInterstitial();

            // インタースティシャル再生中のフラグを有効
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = true;
            // Polls each frame until MovieInterstitialOnCloseAd sets IsPlayingAd back to false; if
            // that event never arrives, the coroutine keeps waiting.
            yield return new WaitWhile(() => (SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd == true));


            // After the ad closes, the normal exit timeline and scene swap run.
            OnClickSceneLoad(scenePath);
        }

        /// <summary>
        /// 必要な時間読み込み完了時の処理
        /// </summary>
        /// <param name="appId"></param>
        private void MovieInterstitialOnPrepareSuccess(string appId){
        
            // Logging only; readiness is checked again through isPreparedMovieInterstitial on each
            // stage click.
            Debug.LogFormat("<MovieInterstitial> OnPrepareSuccess: {0}", appId);
        }

        /// <summary>
        /// 広告再生開始したときの通知
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="adnetworkKey"></param>
        private void MovieInterstitialOnStartPlaying(string appId, string adnetworkKey){
        
            // The game stays paused and silent until MovieInterstitialOnCloseAd undoes both.
            Debug.LogFormat("<MovieInterstitial> OnStartPlaying: {0}, {1}", appId, adnetworkKey);

            // ポーズ
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();

            // サウンドを切る
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = true;
            // Muting is kept separate from the volumes, so the sound button state survives the ad.
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = true;
        }
 
        /// <summary>
        /// 最後まで広告再生できた場合の通知
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="adnetworkKey"></param>
        private void MovieInterstitialOnFinishedPlaying(string appId, string adnetworkKey){
        
            // Logging only; the scene change waits for the close event, not this one.
            Debug.LogFormat("<MovieInterstitial> OnFinishedPlaying: {0}, {1}", appId, adnetworkKey);
        }

        /// <summary>
        /// 広告再生に失敗した場合の通知 
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="adnetworkKey"></param>
        private void MovieInterstitialOnFailedPlaying(string appId, string adnetworkKey){
        
            // Logging only; IsPlayingAd is cleared only in MovieInterstitialOnCloseAd.
            Debug.LogFormat("<MovieInterstitial> OnFailedPlaying: {0}, {1}", appId, adnetworkKey);
        
        }

        /// <summary>
        /// 広告を閉じた場合の通知
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="adnetworkKey"></param>
        private void MovieInterstitialOnCloseAd(string appId, string adnetworkKey)
        {
            // The close event ends the ad flow: it undoes the pause and mute from
            // MovieInterstitialOnStartPlaying.
            Debug.LogFormat("<MovieInterstitial> OnCloseAd: {0}, {1}", appId, adnetworkKey);

            // ポーズ解除
            SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);

            // サウンドを有効に
            SingletonMonoBehaviour<SEPlayer>.Instance.IsMute = false;
            SingletonMonoBehaviour<BGMPlayer>.Instance.IsMute = false;
            
            // Clearing the flag last releases the WaitWhile in MovieInterstitialWait, which then
            // starts the scene transition.
            SingletonMonoBehaviour<GameData>.Instance.IsPlayingAd = false;
        }

    }
}
