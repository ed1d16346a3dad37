// Stand-in for UnityEngine's script attributes (the Unity engine is not here); only
// RequireComponent has an effect here (AddComponent adds the required ones).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class NonSerialized : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class AddComponentMenu : Attribute
    {
        /// <summary>
        /// Both constructors drop their arguments in this stub, while Unity keeps the menu path and
        /// order for the editor's Add Component menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed partial class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
        public ContextMenu(string itemName, bool isValidateFunction) { }
    }

    public partial class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public partial class MultilineAttribute : PropertyAttribute
    {
        /// <summary>
        /// The line count is dropped here; Unity's attribute keeps it to size the text field in the
        /// inspector.
        /// </summary>
        public MultilineAttribute() { }
        public MultilineAttribute(int lines) { }
    }
}
