/*
 * Empty component type with no members of its own.
 */
using UnityEngine;

namespace TelvaBex
{
	public class GoogleAnalyticsTracker : MonoBehaviour
	{
	}
}
