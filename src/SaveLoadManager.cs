/*
 * Keeps one SaveData in memory for the running game, reads it from PlayerPrefs in Awake and writes
 * it back encrypted, storing its password under a separate key. Save first calls ApplyData, which
 * gathers play time and volumes, and then writes. Pausing the app triggers Save, and Delete
 * removes every key and starts over with fresh data. Loading prefers the encrypted pair and falls
 * back to plain JSON stored under a third key.
 */
using UnityEngine;

namespace TelvaBex
{
    public class SaveLoadManager : MonoBehaviour
    {
        /// <summary>
        /// Three keys hold, in order, plain JSON, encrypted text, and the password for that text.
        /// </summary>
        private const string PlayerPrefsKeyPlain = "PASD";
        private const string PlayerPrefsKeyEncrypt = "PASDE";
        private const string PlayerPrefsKeyEncryptPass = "PASDEP";
        private const uint MaxDisplayedSavedGames = 4;

        /// <summary>
        /// Null until Awake runs; GetSaveData returns it as is.
        /// </summary>
        private SaveData saveData;

        // プロパティ
        //================================================================
        public SaveData GetSaveData
        {
            get
            {
                return saveData;
            }
        }



        //----------------------------------------------------------------
        // 外部からセーブ
        public void Save()
        {
            saveData.ApplyData();
            SaveToLocal();
        }

        //----------------------------------------------------------------
        // 外部からセーブデータを消す
        public void Delete()
        {
            DeleteFromLocal();
            // The fresh data lives only in memory until the next Save writes it.
            saveData = new SaveData();
        }

        //----------------------------------------------------------------
        private void Awake()
        {
            saveData = LoadFromLocal();
        }

        //----------------------------------------------------------------
        private void OnApplicationPause(bool pauseStatus)
        {
            //  アプリが非アクティブになったときにセーブする
            if(pauseStatus)
            {
                // Save goes through ApplyData, so the play time and volumes are current when
                // written.
                Save();
            }
            //  アクティブになったタイミングで開始時間をリセットする
            else
            {
                ElapsedTimeManager.Instance.ResetStartTime();
            }
        }

        //----------------------------------------------------------------
        private SaveData LoadFromLocal()
        {
            string encryptString = PlayerPrefs.GetString(PlayerPrefsKeyEncrypt, string.Empty);
            string password = PlayerPrefs.GetString(PlayerPrefsKeyEncryptPass, string.Empty);
            // Both values must be present: for example, encrypted text without a password falls
            // back to the plain key, or to new data if that key is empty too.
            if( string.IsNullOrEmpty(encryptString) ||
                string.IsNullOrEmpty(password)      )
            {
                //  暗号化データがない場合は、暗号化していないデータを読み込む
                string plainString = PlayerPrefs.GetString(PlayerPrefsKeyPlain, string.Empty);
                if(!string.IsNullOrEmpty(plainString))
                {
                    return SaveData.FromString(plainString);
                }
                else
                {
                    return new SaveData();
                }
            }
            else
            {
                return SaveData.FromEncryptString(encryptString, password);
            }
        }

        //----------------------------------------------------------------
        private void SaveToLocal()
        {
            //  暗号化したデータ
            string password;
            // Each save produces a new password, which is stored next to its ciphertext; the plain
            // key is never written, and an old plain entry is ignored once the encrypted pair
            // exists.
            string encryptString = saveData.ToEncryptString(out password);
            PlayerPrefs.SetString(PlayerPrefsKeyEncrypt, encryptString);
            PlayerPrefs.SetString(PlayerPrefsKeyEncryptPass, password);

            // Writes the preferences to storage now rather than waiting for the application to
            // quit.
            PlayerPrefs.Save();
        }

        //----------------------------------------------------------------
        private void DeleteFromLocal()
        {
            //  新しくデータを作成するために、いったんセーブデータを消す。
            PlayerPrefs.DeleteKey(PlayerPrefsKeyEncrypt);
            PlayerPrefs.DeleteKey(PlayerPrefsKeyEncryptPass);
            PlayerPrefs.DeleteKey(PlayerPrefsKeyPlain);
            PlayerPrefs.Save();
        }
    }
}
