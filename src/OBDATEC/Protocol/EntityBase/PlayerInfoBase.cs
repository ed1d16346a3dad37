/*
 * Declares the player's synced appearance, state and guild as protected fields, each tagged with a
 * PlayerInfoProp ID, together with calls in both directions between client and server. The other
 * parts of this partial class add more calls under the same PlayerInfoRPC enum. Derived classes
 * supply the handlers for the server's calls.
 */
using System.Collections.Generic;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The synced player (PlayerInfoProp) and the server's calls on it (PlayerInfoRPC 101 on).
    /// The client's calls (PlayerInfoRPC 1 to 29) go out through SendRPC.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView> : SyncEntityBase<PlayerInfoBase<TPeer, TView>, TPeer, TView>
        where TPeer : class, ISyncPeer<TPeer>
        where TView : SyncViewBase<TPeer>
    {
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerName)]
        protected string _syncPlayerName;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerClass)]
        protected int _syncPlayerClass;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerGender)]
        protected int _syncPlayerGender;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerLevel)]
        protected int _syncPlayerLevel;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerWeapon)]
        protected int _syncPlayerWeapon;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerFaceStyle)]
        protected int _syncPlayerFaceStyle;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerSkinColor)]
        protected int _syncPlayerSkinColor;
        /// <summary>
        /// Skin intensity is the only float among the face and skin props; the style and colour
        /// choices are ints.
        /// </summary>
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerSkinIntensity)]
        protected float _syncPlayerSkinIntensity;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerHairStyle)]
        protected int _syncPlayerHairStyle;
        /// <summary>
        /// Hair colour travels as three separate float props, one per channel, rather than as one
        /// colour value.
        /// </summary>
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerHairColorR)]
        protected float _syncPlayerHairColorR;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerHairColorG)]
        protected float _syncPlayerHairColorG;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerHairColorB)]
        protected float _syncPlayerHairColorB;
        [EntityProp(ID = (byte)PlayerInfoProp.DeadFlag)]
        protected int _syncDeadFlag;
        [EntityProp(ID = (byte)PlayerInfoProp.RebornLimit)]
        protected int _syncRebornLimit;
        [EntityProp(ID = (byte)PlayerInfoProp.GuildName)]
        protected string _syncGuildName;
        /// <summary>
        /// Each of the five avatar slots (head, upper body, lower body, waist and back) is its own
        /// int prop.
        /// </summary>
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerAvatarHeadWear)]
        protected int _syncAvatarHeadWear;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerAvatarBodyUpper)]
        protected int _syncAvatarBodyUpper;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerAvatarBodyLower)]
        protected int _syncAvatarBodyLower;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerAvatarWaist)]
        protected int _syncAvatarWaist;
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerAvatarBack)]
        protected int _syncAvatarBack;
        /// <summary>
        /// ActorInfoBase's ChangeWeaponState server call also takes a weapon state as an int.
        /// </summary>
        [EntityProp(ID = (byte)PlayerInfoProp.PlayerWeaponState)]
        protected int _syncWeaponState;

        /// <summary>
        /// Hands the entity ID, the entity type and the serialized props, keyed by prop byte IDs,
        /// to the base.
        /// </summary>
        protected PlayerInfoBase(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }

        // The client's calls: SendRPC sends a call only under a registered ID with these argument
        // types; the server runs them, so the client's bodies are empty (more in PlayerInfoBase.Town.cs and .Inventory.cs).
        [EntityRPC(ID = (byte)PlayerInfoRPC.AvatarOperation)]
        protected void RPC_ToServer_AvatarOperation(int command, string equipPos, int itemPos)
        {
        }

        /// <summary>
        /// Like AvatarOperation, but with a second position string, subPos, after equipPos.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.SubAvatarOperation)]
        protected void RPC_ToServer_SubAvatarOperation(int command, string equipPos, string subPos, int itemPos)
        {
        }

        /// <summary>
        /// The item's position plus an int array of material positions.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.EnhanceEquip)]
        protected void RPC_ToServer_EnhanceEquip(int itemPos, int[] materialPosList)
        {
        }

        /// <summary>
        /// The channel goes as a byte, with targetName, a player name, after the text.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.ChatCmd)]
        protected void RPC_ToServer_ChatCmd(byte channel, string text, string targetName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.TradeSubmit)]
        protected void RPC_ToServer_TradeSubmit(bool isSubmit, string traderName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.TradeConfirm)]
        protected void RPC_ToServer_TradeConfirm(string traderName)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.ReceivePurchase)]
        protected void RPC_ToServer_ReceivePurchase(string purchase)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.CheckRaidPointReward)]
        protected void RPC_ToServer_CheckRaidPointReward()
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.SearchPeople)]
        protected void RPC_ToServer_SearchPeople(string playerName)
        {
        }

        /// <summary>
        /// The attribute uses the ID PeopleViewFromClinet, spelled as it stands, while the method
        /// is named RPC_ToServer_PeopleView.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.PeopleViewFromClinet)]
        protected void RPC_ToServer_PeopleView(string playerName)
        {
        }

        /// <summary>
        /// SearchPeople, PeopleView and GetMood each send only a player name.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.GetMood)]
        protected void RPC_ToServer_GetMood(string playerName)
        {
        }

        /// <summary>
        /// Above20 and CheckRaidPointReward send no arguments at all.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.Above20)]
        protected void RPC_ToServer_Above20()
        {
        }

        /// <summary>
        /// The server's calls from here on are abstract, so each derived player class has to
        /// implement them.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.AssurePlayerEntity)]
        public abstract void RPC_FromServer_AssurePlayerEntity();
        /// <summary>
        /// Takes no arguments; PlayerInfoMediatorManager.OwnerInitDone is documented as passing
        /// this event on to every mediator.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.InitDone)]
        public abstract void RPC_FromServer_InitDone();
        /// <summary>
        /// Shaped like the client's MiscCmd: a sub code, a long array and a JSON text. The
        /// billboard answers that BillboardCodec decodes arrive through this call.
        /// </summary>
        [EntityRPC(ID = (byte)PlayerInfoRPC.MiscAck)]
        public abstract void RPC_FromServer_MiscAck(int subCode, long[] args, string jsonData);
    }
}
