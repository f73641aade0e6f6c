/*
 * Draws a debug overlay with IMGUI, only in debug builds. A "Debug" button shows or hides the
 * registered windows and the cheat buttons for pause, resources, game level and stage unlocks.
 * Other components call AddEntry to register windows, and OnGUI draws each visible entry every GUI
 * pass. BeginDrawGUI scales the GUI matrix so that coordinates laid out for guiScreenSize fit the
 * real screen, and EndDrawGUI resets the matrix; this pair must wrap all drawing.
 */
using UnityEngine;
using System.Collections.Generic;
using TelvaBex.CalnoTor;

namespace TelvaBex
{
	// IMGUI のウィンドウを管理するクラス
	public class IMGUIWindowOwner : SingletonMonoBehaviour<IMGUIWindowOwner>
	{
		/// <summary>
		/// Flipped by the Debug button and readable or settable through VisibleWindows; it starts
		/// hidden.
		/// </summary>
		private bool visibleWindows = false;

		// IMGUI を解像度に応じて拡縮するか
		[SerializeField]
		private bool isAdjustScale = true;

		// 基準とする解像度
		[SerializeField]
		private Vector2 guiScreenSize = new Vector2(1600, 900);

		// 表示エリアの解像度
		[SerializeField] private Vector2 screenSize = Vector2.zero;
		// 表示エリアを基準解像度に合わせて補正するための拡大率
		[SerializeField] private Vector2 screenScale = Vector2.one;

		public static void EnableCustomGUISkin()
		{
			// Reapplied on every OnGUI pass, so these sizes override the skin only while this
			// owner draws.
			GUI.skin.box.fontSize = 40;//デフォルトは12
			GUI.skin.button.fontSize = 40;//デフォルトは12
			GUI.skin.toggle.fontSize = 40;//デフォルトは12
			GUI.skin.label.fontSize = 40;//デフォルトは12
			GUI.skin.window.fontSize = 20;
		}

		public Vector2 GuiScreenSize {
			get{
				return guiScreenSize;
			}
		}

		public class Entry {
			public Rect rect;
			public string name = string.Empty;
			public bool visible = true;
			public GUI.WindowFunction func;

			public Entry(Rect rect, string name, GUI.WindowFunction func) {
				this.rect = rect;
				this.name = name;
				this.func = func;
			}
		}

		public bool VisibleWindows {
			get{
				return visibleWindows;
			}
			set{
				visibleWindows = value;
			}
		}

		// 有効か
		private bool IsEnabled {
			get {
				// Release builds draw nothing at all.
				if (!(UnityEngine.Debug.isDebugBuild)) {
					return false;
				}
				return true;
			}
		}

		private void OnGUI()
		{
			// 有効じゃないなら無視
			if (!this.IsEnabled) {
				return;
			}

			// GUI の準備
			this.BeginDrawGUI();

			if (GUI.Button(new Rect(20, 20, 180, 70), "Debug")) {
				visibleWindows = !(visibleWindows);
			}

			// ウィンドウの登録
			if (visibleWindows) {
				for (int i = 0; i < this.entries.Count; ++i) {
					Entry entry = this.entries[i];

					if (entry.visible) {
						// The window ID is the entry's list index, which is the value AddEntry
						// returned. The returned rect is stored back, so dragging persists between
						// frames.
						entry.rect = GUILayout.Window (i, entry.rect, entry.func, entry.name);
					}
				}

				// ポーズ
				if (GUI.Button(new Rect(20, 120, 300, 140), "Pause"))
				{
					// Toggles through PauseManager, which counts requests, so this button adds or
					// removes a single pause request.
					if (PauseManager.Instance.IsPause())
					{
						PauseManager.Instance.UnPause();
					}
					else
					{
						PauseManager.Instance.Pause();
					}
				}

				if (GUI.Button(new Rect(20, 270, 300, 140), "AddResourse"))
				{
					// Cheat: adds 1000 to the resource count on each press.
					GameData.instance.GameHaveResouce += 1000;
				}

				if (GUI.Button(new Rect(20, 420, 300, 140), "GameLevelUP"))
				{
					// Looks up the object by the name "Gamecontoroller" on each press;
					// GameObject.Find returns only active objects.
					GameObject.Find("Gamecontoroller").GetComponent<GameControl>().LevelUp();

				}

				if (GUI.Button(new Rect(20, 570, 300, 140), "GameLevelDown"))
				{
					GameObject.Find("Gamecontoroller").GetComponent<GameControl>().LevelDown();
				}



				if (GUI.Button(new Rect(340, 120, 300, 140), "StageAllRelease"))
				{
					// Sets both the release flag and the clear flag on every stage entry.
					StageExcelDataList stagelist = GameData.instance.StageExcelDataList;
					for (int i = 0; i < stagelist.list.Count; i++)
					{
						stagelist.list[i].stageReleaseFlag = true;
						stagelist.list[i].stageClearBatchFlag = true;
					}
				}

				if (GUI.Button(new Rect(340, 270, 300, 140), "StageAllReset"))
				{
					StageExcelDataList stagelist = GameData.instance.StageExcelDataList;
					for (int i = 0; i < stagelist.list.Count; i++)
					{
						stagelist.list[i].stageReleaseFlag = false;
						stagelist.list[i].stageClearBatchFlag = false;
					}
					// Reopens only the first stage after the reset, so the stage list must not be
					// empty.
					stagelist.list[0].stageReleaseFlag = true;
				}
			}

			// GUI の終了処理
			this.EndDrawGUI();
		}

		// 本格的に描画を開始する
		private void BeginDrawGUI()
		{
			// 拡大率を計算する
			this.screenSize = new Vector2(Screen.width, Screen.height);
			// Example: on a 1920x1080 screen with a 1600x900 base, the scale is (1.2, 1.2); with
			// isAdjustScale off it stays (1, 1).
			this.screenScale = (this.isAdjustScale ? new Vector2(this.screenSize.x / this.guiScreenSize.x, this.screenSize.y / this.guiScreenSize.y) : Vector2.one);
			// Changes GUI.matrix with the top-left corner as pivot, so every fixed Rect drawn
			// later is scaled too.
			GUIUtility.ScaleAroundPivot(this.screenScale, Vector2.zero);

			// 使用する GUI スキンをカスタム化する
			IMGUIWindowOwner.EnableCustomGUISkin();
		}

		// 本格的に描画を終了する
		private void EndDrawGUI()
		{
			// 実機で正しく表示させるには IMGUI を必ず戻しておかなければならない
			GUI.matrix = Matrix4x4.identity;
		}

		// 表示管理対象を登録する
		public int AddEntry(Entry entry)
		{
			this.entries.Add (entry);
			// The returned index is the window ID used in OnGUI and the key for GetEntry.
			return this.entries.Count - 1;
		}

		// 登録されている Entry を参照して返す
		public Entry GetEntry(int windowID)
		{
			// An ID outside the list makes the List indexer throw.
			return this.entries [windowID];
		}

		private List<Entry> entries = new List<Entry>();
	}
}
