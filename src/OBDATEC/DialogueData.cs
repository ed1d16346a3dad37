/*
 * Declares DialogueData on BaseData<int, DialogueData>, adding nothing of its own.
 */
namespace OBDATEC
{
    public class DialogueData : OBDATEC.Common.BaseData<int, DialogueData>
    {
    }
}
