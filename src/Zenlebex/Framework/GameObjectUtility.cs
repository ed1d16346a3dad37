using UnityEngine;

namespace Zenlebex.Framework {
	/// <summary>
	/// A util class that provides some common method to handle game object.
	/// </summary>
	public static class GameObjectUtility {
		
		/// <summary>
		/// Recursively get the game object with the specified name, under specified game object
		/// </summary>
		/// <returns>The found game object</returns>
		/// <param name="gameObject">Game object.</param>
		/// <param name="name">The name of the game object we wished to find.</param>
		public static GameObject GetGameObject(GameObject gameObject, string name){
			if (gameObject != null && !string.IsNullOrEmpty(name)) {
				if (gameObject.name == name) {
					return gameObject;
				}
				
				// GetComponentsInChildren includes the root's own transform and, by default, skips
				// inactive children, so inactive matches are not found.
				var childrenTsf = gameObject.GetComponentsInChildren<Transform>();
				for (int i = 0; i<childrenTsf.Length; ++i) {
					// Returns the first match in traversal order; duplicate names beyond it are
					// ignored.
					if (childrenTsf[i].name == name) {
						return childrenTsf[i].gameObject;
					}
				}
			}
			
			// Also returned for a null object or a null or empty name.
			return null;
		}
	}
}
