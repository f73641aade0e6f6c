/*
 * Empty singleton component type named for AppLovin, with no members of its own.
 */
using UnityEngine;

namespace TelvaBex
{
    public class AppLovinUtility : SingletonMonoBehaviour<AppLovinUtility>
    {
    }
}
