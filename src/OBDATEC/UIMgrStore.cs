namespace OBDATEC
{
    /// <summary>
    /// 专门管理商店界面
    /// </summary>
    public class UIMgrStore : UIMgrMenu 
    {
    }
}
