using UnityEngine;

namespace Zenlebex.Framework
{
    public enum UILayerType
    {
    	/// <summary>
    	/// NULL is zero, the default value.
    	/// </summary>
    	NULL,
        Bottom,   //底层显示特效
        Middle,   //中间显示特效
        Mask,    //遮罩
        Top,   //顶端显示特效
    }

}
