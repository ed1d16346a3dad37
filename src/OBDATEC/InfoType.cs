namespace OBDATEC
{
    /// <summary>
    /// ScriptableObject is 0 and the default; Inspector is 1.
    /// </summary>
    public enum InfoType
    {
        /// <summary>
        /// ScriptableObject.
        /// </summary>
        ScriptableObject,

        /// <summary>
        /// Inspector.
        /// </summary>
        Inspector
    }
}
