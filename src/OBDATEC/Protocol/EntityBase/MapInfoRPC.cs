namespace OBDATEC.Protocol.EntityBase {

	/// <summary>
	/// One-byte call codes from 0 to 5. Some go from client to server and others the other way, as
	/// the notes mark.
	/// </summary>
	public enum MapInfoRPC : byte {
		QuestChecked = 0,
		LearningRequest = 1,// client call server. client want to learn.
		TeleportTo = 2, // server to client. teleport to another point.(maybe other map).
		QuestEvent = 3, // 系统任务与服务器交互
		LearningEvent = 4,
		TearDownMsg = 5,
	}
}
