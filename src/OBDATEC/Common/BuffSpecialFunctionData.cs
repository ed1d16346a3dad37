namespace OBDATEC.Common
{
    /// <summary>
    /// One special function of a buff (BuffMainData.BuffSpecialFunctions): the method it runs
    /// and that method's parameters as text.
    /// </summary>
    public class BuffSpecialFunctionData
    {
        public int MethodID;
        public string[] Params;
    }
}
