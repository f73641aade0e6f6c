/*
 * Sets the application's target frame rate once at start, then removes this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace TelvaBex
{
	public class SetTargetFrameRate : MonoBehaviour
	{
		[SerializeField] int frameRate = 60;

		void Start()
		{
			Application.targetFrameRate = frameRate;
			// Destroy(this) removes only this script, leaving the GameObject and the frame-rate
			// setting in place.
			Destroy(this);
		}
	}
}
