namespace OBDATEC
{
    /// <summary>
    /// Names for the NPC spawns' numbers.
    /// </summary>
    public static class NPCSpawner
    {
        /// <summary>
        /// What a press-key mission point does (the condition's Param[1]): take the player through
        /// a teleport point, play an NPC's animation (Param[2] the mob), or point the prompt arrow.
        /// </summary>
        public enum PresskeyExeventType
        {
            Teleport = 0,
            Animation = 1,
            PromptGO = 2,
        }
    }
}
