using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// Marks an object that other scripts look up among their children, with what kind of part it
    /// is.
    /// </summary>
    public class UIGetComponentTarget : MonoBehaviour
    {
        public enum TargetType
        {
            Effect,
            NGUISprite,
        }

        public TargetType Type;
    }
}
