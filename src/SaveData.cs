/*
 * Holds the player's persistent settings and progress in a form JsonUtility can serialize, and
 * converts it to and from indented JSON, an encrypted string with its password, or bytes.
 * ApplyData first folds the elapsed play time and the current BGM and SE volumes into the fields,
 * then asks GameData to save and reports the play time. The static helpers form chains:
 * ToEncryptString and ToBytes serialize to JSON first, while FromEncryptString and FromBytes
 * decode to text and then parse it with FromString.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using TelvaBex.CalnoTor;

namespace TelvaBex
{
    [Serializable]
    public class SaveData
    {
        [SerializeField]
        public string version;

        [SerializeField]
        public float bgmVolume;

        [SerializeField]
        public float seVolume;

        [SerializeField]
        public double playTime;

        [SerializeField]
        public long startDateTime;

        [SerializeField]
        public long prevLoginDateTime;

        [SerializeField]
        public int totalLocalLoginCount;

        [SerializeField]
        public int continuityLocalLoginCount;

        [SerializeField]
        public List<BaseSaveData> baseSaveDatas;

        [SerializeField]
        public List<bool> stageReleaseFlag;

        [SerializeField]
        public List<bool> stageClearBatchFlag;

        [SerializeField]
        public string dateTime;

        [SerializeField]
        public int laboLevel;

        [SerializeField]
        public int allTotalResouce;

        [SerializeField]
        public int levelUpStorage;

        [SerializeField]
        public int selectStageNumber;

        [SerializeField]
        public bool tutorialClear;

        /// <summary>
        /// Defaults for a new game; SaveLoadManager uses this when no stored data exists and on
        /// Delete.
        /// </summary>
        public SaveData()
        {
            version = "0.0.1";
            bgmVolume = 1.0f;
            seVolume = 1.0f;
            playTime = 0.0f;
            startDateTime = 0;
            prevLoginDateTime = 0;
            totalLocalLoginCount = 0;
            continuityLocalLoginCount = 0;

            baseSaveDatas = new List<BaseSaveData>();
            stageReleaseFlag = new List<bool>();
            stageClearBatchFlag = new List<bool>();

            dateTime = null;
            laboLevel = 1;

            allTotalResouce = 0;
            levelUpStorage = 0;
            selectStageNumber = 0;
            tutorialClear = true;
        }

        //-------------------------------------------------
        public void ApplyData()
        {
            // The elapsed span is added and the timer is then reset, so the next ApplyData does
            // not count the same time twice.
            float elapsedTime = ElapsedTimeManager.Instance.GetTime();
            playTime += elapsedTime;

            ElapsedTimeManager.Instance.ResetStartTime();

            // Both player singletons must exist here; their current levels are copied so that they
            // persist.
            bgmVolume = BGMPlayer.Instance.MasterVolume;
            seVolume = SEPlayer.Instance.SEMasterVolume;

            //  念のため明示的に保存を呼び出しておきます
            if(!GameData.IsNullInstance)
            {
                // Called before the analytics send and regardless of whether an ad is playing.
                GameData.Instance.Save();

                //  広告再生中であれば、なにもしない
                if(!GameData.Instance.IsPlayingAd)
                {
                    //  プレイ時間をAnalyticsに送信
                    AnalyticsTracker.SendPlayTime(ElapsedTimeManager.Instance.GetReserveElapsedTime());
                }
            }
        }

        //-------------------------------------------------
        public override string ToString()
        {
            // Indented JSON of this object; ToEncryptString and ToBytes both start from this text.
            return ToString(this);
        }

        //-------------------------------------------------
        public string ToEncryptString( out string password)
        {
            return ToEncryptString(ToString(), out password);
        }

        //-------------------------------------------------
        public byte[] ToBytes()
        {
            return ToBytes(ToString());
        }

        //-------------------------------------------------
        public static string ToString(object obj)
        {
            // The true argument asks for indented, human-readable JSON.
            return JsonUtility.ToJson(obj, true);
        }

        //-------------------------------------------------
        public static SaveData FromString(string str)
        {
            return JsonUtility.FromJson<SaveData>(str);
        }

        //-------------------------------------------------
        public static string ToEncryptString(string str, out string password)
        {
            // Placeholder values; the call below overwrites both through its out parameters.
            password = string.Empty;
            string encryptStr = string.Empty;
            // Produces both the password and the ciphertext; FromEncryptString needs both, and
            // SaveLoadManager stores them under separate keys.
            Cryptography.EncryptAesBase64(str, out password, out encryptStr);

            return encryptStr;
        }

        //-------------------------------------------------
        public static SaveData FromEncryptString(string encryptStr, string password)
        {
            string str = string.Empty;
            Cryptography.DecryptAesBase64(encryptStr, password, out str);

            // The decrypted text is parsed as JSON without any further checks.
            return FromString(str);
        }

        //-------------------------------------------------
        public static byte[] ToBytes(string str)
        {
            // FromBytes uses the same Encoding.Default, so bytes round-trip only on a platform
            // with the same default encoding.
            return Encoding.Default.GetBytes(str);
        }

        //-------------------------------------------------
        public static SaveData FromBytes(byte[] bytes)
        {
            string str = Encoding.Default.GetString(bytes);

            return FromString(str);
        }
    }
}
