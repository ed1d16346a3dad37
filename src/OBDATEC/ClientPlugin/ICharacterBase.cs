using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Each Add method has a Remove method with the same parameter type; pass the same delegate to
    /// both to unsubscribe.
    /// </summary>
    public interface ICharacterBase
    {
        /// <summary>
        /// キャラクター状態[歩く、歩かない...]
        /// </summary>
        void AddSkillStateChangeEvent(Action<int, int, byte> action);

        /// <summary>
        /// 表情
        /// </summary>
        void AddEmotionEvent(Action<string> action);

        /// <summary>
        /// 武器状態
        /// </summary>
        void AddWeaponStateEvent(Action<int> action);

        /// <summary>
        /// 演出
        /// </summary>
        void AddUseFXEvent(Action<string> action);

        /// <summary>
        /// Takes CombatData.CombatDelegate rather than an Action; pairs with RemoveDataChangeEvent.
        /// </summary>
        void AddDataChangeEvent(CombatData.CombatDelegate combat);

        /// <summary>
        /// GMメール
        /// </summary>
        void AddReceiveGMMessageEvent(Action<string> action);

        /// <summary>
        /// 初期化
        /// </summary>
        void AddSetupEvent(Action action);

        /// <summary>
        /// Pairs with RemoveRemovedEvent, which takes the same Action.
        /// </summary>
        void AddRemovedEvent(Action action);

        /// <summary>
        /// Takes a table and an entry instead of a delegate; no Remove method takes these
        /// arguments.
        /// </summary>
        void AddRemovedEvent(Dictionary<int, ICharacterBase> table, ICharacterBase info);

        /// <summary>
        /// バフ浮動テキスト
        /// </summary>
        void AddBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action);

        /// <summary>
        /// スキルアバター
        /// </summary>
        void AddSkillAvatar(Action<int> action);

        /// <summary>
        /// Pairs with RemoveRemoveBuff, which takes the same Action&lt;int&gt;.
        /// </summary>
        void AddRemoveBuff(Action<int> action);

        /// <summary>
        /// キャラクター状態[歩く、歩かない...]
        /// </summary>
        void RemoveSkillStateChangeEvent(Action<int, int, byte> action);

        /// <summary>
        /// 表情
        /// </summary>
        void RemoveEmotionEvent(Action<string> action);

        /// <summary>
        /// 武器状態
        /// </summary>
        void RemoveWeaponStateEvent(Action<int> action);

        /// <summary>
        /// 演出
        /// </summary>
        void RemoveUseFXEvent(Action<string> action);

        void RemoveDataChangeEvent(CombatData.CombatDelegate combat);

        /// <summary>
        /// GMメール
        /// </summary>
        void RemoveReceiveGMMessageEvent(Action<string> action);

        /// <summary>
        /// 初期化
        /// </summary>
        void RemoveSetupEvent(Action action);

        /// <summary>
        /// Undoes only the Action overload of AddRemovedEvent.
        /// </summary>
        void RemoveRemovedEvent(Action action);

        /// <summary>
        /// バフ浮動テキスト
        /// </summary>
        void RemoveBuffFloatingTextEvent(BuffFactory.BuffTextDelegate action);

        /// <summary>
        /// スキルアバター
        /// </summary>
        void RemoveSkillAvatar(Action<int> action);

        /// <summary>
        /// Counterpart of AddRemoveBuff.
        /// </summary>
        void RemoveRemoveBuff(Action<int> action);

        int EntityID { get; }

        int ActorInfoID { get; }

        /// <summary>
        /// キャラクター能力値
        /// </summary>
        ActorInfo ActorInfo { get; }

        /// <summary>
        /// 地点
        /// </summary>
        Vector3 Position { get; }

        /// <summary>
        /// Read-only like Position; facing is not set through this interface.
        /// </summary>
        Vector3 FaceTo { get; }

        /// <summary>
        /// キャラターゲット地点
        /// </summary>
        Vector3 TargetPosition { get; }

        /// <summary>
        /// バフコンテナ
        /// </summary>
        Dictionary<int, BuffInfo> BuffContainer { get; }

        /// <summary>
        /// 戦闘情報
        /// </summary>
        CombatData CombatInfo { get; }

        /// <summary>
        /// An int rather than a bool, so more than two states can be held.
        /// </summary>
        int DeadFlag { get; }

        /// <summary>
        /// Read-only; speed is not changed through this interface.
        /// </summary>
        float MoveSpeed { get; }

        /// <summary>
        /// 動き種類
        /// </summary>
        byte MoveType { get; }

        /// <summary>
        /// キャラクター情報を入れます
        /// </summary>
        /// <param name="actorInfoTable"></param>
        void SetActorInfo(Dictionary<int, ActorInfo> actorInfoTable);

        /// <summary>
        /// キャラクター設定
        /// </summary>
        void Setup();
        
        void Release(bool isClearActorInfo);

        /// <param name="property"></param>
        /// <param name="handler"></param>
        void AddActorInfoPropertyChangeHandler(byte property, Action<byte, object> handler);

        /// <param name="property"></param>
        /// <param name="handler"></param>
        void AddPropertyChangeHandler(byte property, Action<byte, object> handler);

        /// <summary>
        /// 戦闘情報を更新
        /// </summary>
        void UpdateCombatInfo(CombatAttr combatInfo);

        /// <summary>
        /// アクションを変更します
        /// </summary>
        /// <param name="actionID"></param>
        void ChangeAction(int actionID);

        /// <summary>
        /// 演出利用
        /// </summary>
        /// <param name="fxid"></param>
        void UseFX(string fxid);

        /// <summary>
        /// バフ浮動テキスト
        /// </summary>
        /// <param name="data"></param>
        void SetBuffFloatingText(BuffMainData data);

        /// <summary>
        /// バフ放棄
        /// </summary>
        /// <param name="buffID"></param>
        void OnBuffRemove(int buffID);
    }
}
