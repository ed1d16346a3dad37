/*
 * Gathers the string keys that server components exchange into nested classes, one per message,
 * record or data set, so callers write ProtocolArgs.Group.Name instead of the literal. Every
 * member is a const string except one static set of method names. C# copies const values into each
 * calling assembly at compile time. If a value changes, every project that reads it must be
 * rebuilt, or the two sides will disagree on the key.
 */
namespace OBDATEC.Protocol {
    using System.Collections.Generic;

    public class ProtocolArgs {
        public class MasterSlaveInteract {
            public const string MatchID = "MatchID";
            public const string MatchState = "MatchState";
            public const string ServerName = "ServerName";
            public const string SceneID = "SceneID";
            /// <summary>
            /// The key text is "SerialID", not the member name, so match on the value when tracing
            /// data.
            /// </summary>
            public const string MapSerialID = "SerialID";
            public const string MapID = "MapID";
            public const string CallbackID = "CallbackID";
            public const string CreateArgs = "CreateArgs";
            /// <summary>
            /// This has the same text as QuestAccept.AcceptType, so either constant reads or writes
            /// the same entry.
            /// </summary>
            public const string AcceptType = "IsAutoParty";
        }

        public class QuestAccept {
            /// <summary>
            /// The member is QuestID, but the key text is "SceneMainID", and code that reads this
            /// argument must use that exact string.
            /// </summary>
            public const string QuestID = "SceneMainID";
            public const string AcceptType = "IsAutoParty";
            public const string MissionElementID = "MissionElementID";
        }

        public class MasterCreateInstance {
            public const string ValidTeamID = "ValidTeamID";
            public const string PlayerNum = "PlayerNum";
        }

        public class MatchData {
            public const string ID = "ID";
            public const string MemberList = "MemberList";
        }

        public class DBCols {
            public class AccountList {
                /// <summary>
                /// These are column names, one per reward kind, written in snake case unlike most
                /// keys in the groups above.
                /// </summary>
                public const string OnceRewardNormal = "is_quest_rewarded_general";
                public const string OnceRewardDaily = "is_quest_rewarded_daily";
                public const string OnceRewardBranch = "is_quest_rewarded_branch";
            }
        }

        public class MethodOnPlayer {
            public const string MethodName = "method_name";
            public const string MiscAckID = "MiscAckID";
            public const string MiscLongArray = "MiscLongArray";
            public const string MiscStr = "MiscStr";
            public const string ServerExtraAction = "ServerExtraAction";
        }

        public class MethodOnPlayerFunc {
            public const string TeamInit = "team_init";
            public const string MiscAck = "MiscAck";
            public const string AskTeleport = "AskTeleport";
            public const string FroceLogout = "force_logout";
            public const string BeRelationOperation = "be_relation_operation";
            public const string OnSendSystemMessage = "on_send_system_message";

            /// <summary>
            /// The set holds "team_init" and "force_logout". Lookups use the default ordinal,
            /// case-sensitive comparer, so a name must match exactly. The field is static and not
            /// readonly, so adding to the set at run time changes the result for every caller.
            /// </summary>
            public static HashSet<string> NonCacheMethods = new HashSet<string> { TeamInit , FroceLogout };
        }

        public class TeleportArgs {
            public const string SceneID = "map_scene_id";

            /// <summary>
            /// MapGroupId, MapSerial and MapIndex below have the same text as those in
            /// PlayerGlobalData, so an entry written with one class's constant is found with the
            /// other's.
            /// </summary>
            public const string MainKey = "TeleportArgs";
            public const string TarServer = "tar_server";
            public const string MapGroupId = "map_group_id";
            public const string MapSerial = "map_serial";
            public const string MapIndex = "map_index";
            public const string PosX = "pos_x";
            public const string PosY = "pos_y";
            public const string PosZ = "pos_z";

        }

        public class MiscAckExtraAction {
            public const string ClearQuestBusy = "ClearQuestBusy";
        }


        public class PlayerGlobalData {
            /// <summary>
            /// The key text is "src_server", while TeleportArgs.TarServer is "tar_server", so the
            /// two name distinct entries.
            /// </summary>
            public const string GameServer = "src_server";
            public const string MapGroupId = "map_group_id";
            public const string MapSerial = "map_serial";
            public const string MapIndex = "map_index";
            public const string Account = "account";

            // player_info data columns

            public const string GuildUid = "guild_uid";
            public const string Level = "lv";
            public const string Class = "class";
            public const string SceneMainId = "scene_main_id";

            // Dynamic variables
            public const string Teleporting = "teleporting";
        }

        public class CloseMapGroupArgs {
            /// <summary>
            /// The last two constants are values, not keys; their names tie them to RemoveBy.
            /// </summary>
            public const string RemoveTime = "remove_time";
            public const string RemoveBy = "remove_by";
            public const string RemoveByReservation = "reservation";
            public const string RemoveByNormal = "normal";
        }

        public class TeamArgs {
            public const string KickFlag = "kick_flag";
        }

        public class TeamDataKeys {
            public const string CaptainName = "CaptainName";
        }

        /// <summary>
        /// Protocol LoginArgs
        /// </summary>
        public class LoginArgs {
            /// <summary>
            /// LoginArgs.Account is "Account" while PlayerGlobalData.Account is "account", so under
            /// a case-sensitive lookup the two do not find the same entry.
            /// </summary>
            public const string Account = "Account";
            public const string ClientIP = "ClientIP";
            public const string RoleID = "RoleID";
            public const string FlowIndex = "FlowIndex";
            public const string TutorialIndex = "TutorialIndex";
            public const string LocationData = "LocationData";
            public const string Device = "Device";
            public const string Token = "Token";
            public const string LastMapDestroyTime = "LastMapDestroyTime";
        }
    }
}
