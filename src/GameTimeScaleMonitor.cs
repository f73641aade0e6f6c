/*
 * Adds a draggable debug window that shows the current Time.timeScale. It registers the window
 * with the IMGUIWindowOwner singleton once, at Start.
 */
using UnityEngine;
using TelvaBex;

namespace TelvaBex
{
	// ゲーム速度を表示する
	public class GameTimeScaleMonitor : MonoBehaviour
	{
		void Start()
		{
			// 初期化
			this.InitDebugWindow();
		}

		void InitDebugWindow()
		{
			IMGUIWindowOwner owner = SingletonMonoBehaviour<IMGUIWindowOwner>.Instance;

			// Unity's null test; when no IMGUIWindowOwner exists in the scene, no window is
			// registered.
			if (owner)
			{
				Vector2 guiScreenSize = owner.GuiScreenSize;

			    Vector2 SIZE = new Vector2(400, 200);		    
				Rect defaultRect = new Rect(0, 120, SIZE.x, SIZE.y);
				// WindowCallback is stored in the entry, and the owner calls it on every OnGUI
				// while the debug windows are visible.
				IMGUIWindowOwner.Entry entry = new IMGUIWindowOwner.Entry( defaultRect, "GameTimeScale", WindowCallback );
			    owner.AddEntry(entry);
	      	}
		}

	  	void WindowCallback(int windowID)
	  	{
	  		GUILayout.Label( string.Format("TimeScale: {0:f1}", Time.timeScale ) );
			// Lets the user drag the window; the owner keeps the moved rect.
			GUI.DragWindow();
	  	}
	}
}
