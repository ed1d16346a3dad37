// Stand-in for the game server's part of the tutorial (not part of the game's scripts): the role's
// tutorial state (WBAvatarData.TutorialState, listed to the role screen as role_tutorial_state)
// and the account's IsDoneTutorial are kept from what the client sends: the choice made at the role
// screen's tutorial prompt when it enters the game, and the tutorial's end. The lessons' quest
// actions are answered: the start (sent at each town entry) brings the student the talking lesson
// looks for, a lesson's reset puts the player back at the lesson's start, the attack, savior and
// kill lessons bring the mob they fight (TutorialPara), which the player's attacks and skills hit
// in the town; each hit fills the player's savior gauge by the mob's HitSVEnergy.
using System;
using System.Collections.Generic;
using LitJson;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public static class Tutorial
    {
        /// <summary>The student the talking lesson looks for (DialogPage.FaceToMobID).</summary>
        public const int Student = 50099976;

        /// <summary>Where the student stands in the town, and where a lesson starts (a guess: no table places them).</summary>
        public static readonly Vector3 StudentPosition = new Vector3(0f, 0f, 6f);
        public static readonly Vector3 LessonStart = Vector3.zero;

        /// <summary>The tutorial's last quest action each role has sent (its step as the server hears it).</summary>
        public static readonly Dictionary<WBAvatarData, MissionStateIndex> Steps = new Dictionary<WBAvatarData, MissionStateIndex>();

        /// <summary>Where a lesson's mob stands, in front of the lesson's start (a guess).</summary>
        public static readonly Vector3 FightPosition = new Vector3(0f, 0f, 3f);

        /// <summary>What the attack (MainPlayerInfoComponent.AttackSkillID, in no skill table) takes off a mob (a guess).</summary>
        public const int AttackDamage = 10;

        /// <summary>The mobs each role fights in its lessons (kept when its connection drops and the game logs in again).</summary>
        public static readonly Dictionary<WBAvatarData, List<Battle.Mob>> Fights = new Dictionary<WBAvatarData, List<Battle.Mob>>();

        /// <summary>Each role's savior gauge (up to the constant SaviorEnergy).</summary>
        public static readonly Dictionary<WBAvatarData, int> Savior = new Dictionary<WBAvatarData, int>();

        /// <summary>Comes after Battle, whose quest actions, casts and item uses it passes the others on to.</summary>
        public static void Register(GameServer server)
        {
            Action<GameServer.Client, object[]> cast = server.PlayerRPCs[PlayerInfoRPC.CastSkill];
            server.PlayerRPCs[PlayerInfoRPC.CastSkill] = (client, args) =>
            {
                if (!(args.Length == 2 && args[0] is int && args[1] is int && Hit(client, (int)args[0], (int)args[1])))
                {
                    cast(client, args);
                }
            };
            Action<GameServer.Client, object[]> useItem = server.PlayerRPCs[PlayerInfoRPC.UseItem];
            server.PlayerRPCs[PlayerInfoRPC.UseItem] = (client, args) =>
            {
                if (!(args.Length == 5 && args[0] is int && (int)args[0] == (int)ItemSlotListEnum.IL_SKILL && args[1] is int && (int)args[1] == (int)ItemListEnum.SKILL
                    && client.Role != null && Hit(client, TutorialSkill(client.Role), 0)))
                {
                    useItem(client, args);
                }
            };
            Action<GameServer.Client, long[], string> next;
            server.MiscCmds.TryGetValue(PlayerInfoRPC_MiscCmd.Quest, out next);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Quest] = (client, args, jsonData) =>
            {
                if (!OnQuest(client, args) && next != null)
                {
                    next(client, args, jsonData);
                }
            };
        }

        /// <summary>
        /// Entering the game with the tutorial skipped at the prompt (TutorialIndex 2) finishes the
        /// role's tutorial, so the role screen does not ask again; taking it (1) leaves it unfinished
        /// until the tutorial ends.
        /// </summary>
        public static void OnEnterGame(WBAvatarData role, byte tutorialIndex)
        {
            if (tutorialIndex == Const.TUTORIALFINISHSTATE)
            {
                role.TutorialState = Const.TUTORIALFINISHSTATE;
            }
        }

        /// <summary>
        /// The tutorial's quest actions of a role in the tutorial: the start (TutorialAcceptQuest,
        /// at each town entry) brings the student; it and each lesson's task (attack, avoid,
        /// savior, kill) tell the player's HP and SP, and the attack, savior and kill tasks bring
        /// their mob unless one stands; a lesson's reset (TutorialResetPosition, the point to face,
        /// which the client turns to itself) puts the player back at the lesson's start; the end
        /// (TutorialCompleteQuest) finishes the playing role's tutorial, and the account has done
        /// it (its next new role is asked instead of sent into it). The role keeps the last action
        /// as its step. False for the other quest actions.
        /// </summary>
        private static bool OnQuest(GameServer.Client client, long[] args)
        {
            // The guided first quest's acceptance (8 with the quest's ID) is not the tutorial's.
            if (args.Length == 0 || args[0] < (long)MissionStateIndex.TutorialAcceptQuest || args[0] > (long)MissionStateIndex.TutorialResetPosition
                || args[0] == (long)MissionStateIndex.TutorialAcceptQuest && args.Length != 1)
            {
                return false;
            }
            if (client.Role == null || client.Role.TutorialState == Const.TUTORIALFINISHSTATE)
            {
                return true;
            }
            MissionStateIndex action = (MissionStateIndex)args[0];
            Steps[client.Role] = action;
            if (action != MissionStateIndex.TutorialCompleteQuest && action != MissionStateIndex.TutorialResetPosition)
            {
                SendPlayerState(client);
            }
            if (action == MissionStateIndex.TutorialAcceptQuest)
            {
                Fights[client.Role] = new List<Battle.Mob>();
                Spawn(client, Student, StudentPosition, false);
            }
            else if (action == MissionStateIndex.TutorialAttackTask || action == MissionStateIndex.TutorialSaviorTask || action == MissionStateIndex.TutorialKillTask)
            {
                Constant para = Constant.Data[TutorialMiscDataKey.TutorialPara];
                int mobID = action == MissionStateIndex.TutorialAttackTask ? para.Value04 : action == MissionStateIndex.TutorialSaviorTask ? para.Value05 : para.Value06;
                if (!Fights[client.Role].Exists(mob => mob.MobID == mobID))
                {
                    Spawn(client, mobID, FightPosition, true);
                }
            }
            else if (action == MissionStateIndex.TutorialResetPosition)
            {
                ((GameServer)client.Connection.Server).Positions[client] = LessonStart;
                client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.ForceUpdatePosition, LessonStart);
            }
            else if (action == MissionStateIndex.TutorialCompleteQuest)
            {
                client.Role.TutorialState = Const.TUTORIALFINISHSTATE;
                client.Account.IsDoneTutorial = true;
                Fights.Remove(client.Role);
            }
            return true;
        }

        /// <summary>The role's tutorial skill: TutorialPara's Value02 for a warrior, Value03 for a mage.</summary>
        private static int TutorialSkill(WBAvatarData role)
        {
            Constant para = Constant.Data[TutorialMiscDataKey.TutorialPara];
            return role.Career == (int)PlayerClass.Mage ? para.Value03 : para.Value02;
        }

        /// <summary>The player's HP and SP, full, for the lessons' skills (as a quest map sends them).</summary>
        private static void SendPlayerState(GameServer.Client client)
        {
            CharAttrMainData attr;
            if (CharAttrMainData.Data.TryGetValue(client.Role.Career * 1000 + client.Role.LV, out attr))
            {
                client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.UpdateCombatInfo, JsonMapper.ToJson(new Dictionary<string, int>
                {
                    { "HP_CUR", attr.CombatAttrData["HP_MAX"] }, { "HP_MAX", attr.CombatAttrData["HP_MAX"] }, { "SP_CUR", attr.CombatAttrData["SP_MAX"] }, { "SP_MAX", attr.CombatAttrData["SP_MAX"] },
                }));
            }
        }

        /// <summary>Shows the client a mob of its lessons (one it fights, or the student).</summary>
        private static void Spawn(GameServer.Client client, int mobID, Vector3 position, bool fought)
        {
            GameServer server = (GameServer)client.Connection.Server;
            Battle.Mob mob = new Battle.Mob { EntityID = server.NewEntityID(), ActorEntityID = server.NewEntityID(), MobID = mobID, HP = MobMainData.Data[mobID].HPMax, Position = position };
            if (fought)
            {
                Fights[client.Role].Add(mob);
            }
            Battle.SendMob(client, mob);
        }

        /// <summary>
        /// A cast in the town of a client with a mob to fight hits the named one, or else the first:
        /// a skill of the skill table is launched and takes its least main damage, the attack takes
        /// AttackDamage; each hit fills the savior gauge by the mob's HitSVEnergy, and a mob with no
        /// HP left is gone. False (not the tutorial's) for a client with nothing to fight.
        /// </summary>
        private static bool Hit(GameServer.Client client, int skillID, int targetActorID)
        {
            List<Battle.Mob> mobs;
            if (client.Role == null || !Fights.TryGetValue(client.Role, out mobs) || mobs.Count == 0)
            {
                return false;
            }
            Battle.Mob target = mobs.Find(mob => mob.ActorEntityID == targetActorID) ?? mobs[0];
            SkillDamageData skill;
            int damage = AttackDamage;
            if (SkillDamageData.Data.TryGetValue(skillID, out skill))
            {
                client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.Skill, target.ActorEntityID, skillID, (byte)SkillRPCType.StartLaunching);
                damage = skill.MinMainDamage;
            }
            target.HP = Math.Max(0, target.HP - damage);
            Battle.SendHP(client, target, true);
            FillSavior(client, target);
            if (target.HP == 0)
            {
                mobs.Remove(target);
                client.SendRemoveEntities(target.EntityID, target.ActorEntityID);
            }
            return true;
        }

        /// <summary>A hit on the mob fills the client's savior gauge by its HitSVEnergy, up to the constant SaviorEnergy.</summary>
        internal static void FillSavior(GameServer.Client client, Battle.Mob target)
        {
            int savior;
            Savior.TryGetValue(client.Role, out savior);
            Savior[client.Role] = Math.Min(Constant.Data["SaviorEnergy"].Value01, savior + MobMainData.Data[target.MobID].HitSVEnergy);
            client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.UpdateCombatInfo, JsonMapper.ToJson(new Dictionary<string, int> { { "SAVIOR_CUR", Savior[client.Role] } }));
        }
    }
}
