namespace OBDATEC.Common
{
    /// <summary>
    /// A map marker whose settings only the client reads (the MapSettings_* files of ClientMapSetting).
    /// </summary>
    public abstract class BaseClientMapSettingsData : BaseMapSettingsData
    {
    }
}
