/*
 * Creates an empty child GameObject named NavigationDummy under a given parent, placed at the
 * parent's local origin, and returns its Transform.
 */
using UnityEngine;

namespace Zenlebex.Framework
{
	public class CharacterParament  {
        public static readonly string NavigationDummyName = "NavigationDummy";

        public static Transform CreateDummy(Transform parent)
        {
            GameObject dummy = new GameObject();
            Transform dummyTransform = dummy.transform;
            dummyTransform.parent = parent;
            dummyTransform.localPosition = Vector3.zero;
            dummy.name = NavigationDummyName;

            return dummyTransform;
        }
    }
}
