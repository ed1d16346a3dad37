namespace OBDATEC.Common
{
    /// <summary>
    /// One step of a drama group (DramaGroupData.Dramas): the speaking actor, the action it plays
    /// and the action's parameters.
    /// </summary>
    public class DramaData
    {
        public int ActorID;
        public DramaActionType Action;
        public string[] Params;
    }
}
