/*
DB field name           DB field type   Description
Level(NPC_Level)         int(11)
HP_MAX(P_NPC_HP_MAX)    int(11)
SP_MAX(P_NPC_SP_MAX)    int(11)
ATK_LIGHT(P_NPC_CFIGHT) int(11)
ATK_DARK(P_NPC_DFIGHT)  int(11)
DEF_LIGHT(N_NPC_CDEF)   int(11)
DEF_DARK(N_NPC_DDEF)    int(11)
 */
namespace OBDATEC.Common
{
    /// <summary>
    /// Column positions follow the table described above, from Level at 0 to DEF_DARK at 6. There
    /// is no Count member, so the row length is not given here.
    /// </summary>
    public enum NPCLVDataParam
    {
        Level,          
        HP_MAX,        
        SP_MAX,        
        ATK_LIGHT,     
        ATK_DARK,      
        DEF_LIGHT,     
        DEF_DARK,      
    }
}
