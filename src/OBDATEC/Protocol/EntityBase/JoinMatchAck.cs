/*
 * Int-backed match-join acknowledgement codes 1 to 3; zero names none.
 */
namespace OBDATEC.Protocol.EntityBase {

	public enum JoinMatchAck : int {
		AlreadyInMatch = 1,
		NoSuchQuestID = 2,
		NoSuchMatchID = 3,
	}
}
