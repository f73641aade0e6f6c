/*
 * Static lookup helpers: a recursive search of a transform tree by name, and component lookups
 * through GameObject.Find, either by a given name or by the component type's name.
 */
using UnityEngine;

namespace TelvaBex {
	public class Utility
	{
		/// <summary>
		/// Depth-first search: each child is tested before its own descendants, and siblings come
		/// after, so the first match in that order is returned; when nothing matches, the result is
		/// null.
		/// </summary>
		static public Transform FindDeepChild(Transform parent, string name, bool includeParent) {
            if (includeParent && parent.name == name) {
                return parent;
            }

			// Enumerating a Transform yields its direct children in order.
			foreach(Transform child in parent) {
				if(child.name == name){
					return child;
				}

                Transform t = FindDeepChild(child, name, includeParent);
                if (t != null) {
                    return t;
                }
			}

			return null;
		}

		public static T FindComponent<T>(string name) where T : Component
		{
			GameObject gameObject = GameObject.Find(name);

			if(null == gameObject)
			{
				return null;
			}

			return gameObject.GetComponent<T>();
		}

		public static T FindComponent<T>() where T : Component
		{
			// Looks up a GameObject named after the type, so FindComponent<SEPlayer>() searches
			// for an object named "SEPlayer".
			GameObject gameObject = GameObject.Find(typeof(T).Name);

			if(null == gameObject)
			{
				return null;
			}
			
			return gameObject.GetComponent<T>();
		}

		public static T FindComponentInChildren<T>(string name, bool includeInactive = false) where T : Component
		{
			// GameObject.Find returns only active objects, so includeInactive affects only the
			// children, not the root that is found here.
			GameObject gameObject = GameObject.Find(name);
			
			if(null == gameObject)
			{
				return null;
			}
			
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public static T FindComponentInChildren<T>(bool includeInactive = false) where T : Component
		{
			// Combines the type-name lookup with a child search; the root still has to be active
			// for Find to return it.
			GameObject gameObject = GameObject.Find(typeof(T).Name);

			if(null == gameObject)
			{
				return null;
			}
			
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}
	}
}
