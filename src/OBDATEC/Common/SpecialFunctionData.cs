namespace OBDATEC.Common
{
    /// <summary>
    /// One special function of a skill (SkillMainData.SpecialFunctions): the method it runs
    /// and that method's parameters as text.
    /// </summary>
    public class SpecialFunctionData
    {
        public int MethodID;
        public string[] Params;
    }
}
