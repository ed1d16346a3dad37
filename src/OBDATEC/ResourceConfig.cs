/*
 * Enumerations for how long a loaded resource is kept and which tag it carries.
 */
using UnityEngine;

namespace OBDATEC
{
    public enum ResourceStoreType
    {
        StoreForPermanent = 0,  //永久(全局)存储类型
        StoreForScene = 1,  //当前场景存储类型
    }

    public enum ResourceTagType
    {
    	None = 0,
    	Attributes = 1,  //属性
    	PreloadEffect = 2,  //预特效
    }
    
}
