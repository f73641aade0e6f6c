/*
 * Writes the app version into an assigned UI Text once at startup, for example "Ver. 1.2.0".
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaBex
{
	public class AppVersionSetter : MonoBehaviour
	{
		[SerializeField]
		Text text = null;

		void Start()
		{
			if (text != null)
			{
				text.text = string.Format("Ver. {0}", Application.version);
			}
		}
	}
}
