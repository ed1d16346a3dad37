namespace OBDATEC.Common
{
    /// <summary>
    /// One step of a drama group (DramaGroupData.Dramas): the speaking actor, the action it plays
    /// and the action's parameters; steps sharing a DramaID play in a row, each During seconds.
    /// </summary>
    public class DramaData
    {
        public int DramaID;
        public float During;
        public int ActorID;
        public DramaActionType Action;
        public string[] Params;
    }
}
