/*
 * Shows one emotion with localized text and an Icontable sprite loaded from the "UIicon_04" atlas.
 * A click sends the emotion ID over the face chat channel and records it as MainUIMediator.EmoID.
 * It then closes the picker, by reversing tweens before battle or through BattleChatUI in battle.
 * Clicks are throttled by a countdown that Update lowers every frame.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using Zenlebex.Framework.SyncEntityFramework;
using OBDATEC.Protocol.EntityBase;

public class EmoCellBehavior : InfiniteItemBehavior
{
    public UILabel Text;
    public UISprite Icon;

    private int id;
    
    public override void Init(object data)
    {
        OBDATEC.Common.EMotion emoInfo = data as OBDATEC.Common.EMotion;
        if (emoInfo == null)
        {
            Text.text = string.Empty;

            Debug.LogError("Emotion info is null on GameObj : " + name);

            return;
        }

        if(Text != null)
        {
            Text.text = Localization.Get(emoInfo.IconID);
            // The ID is stored only when the text label exists; otherwise a click sends whatever
            // id held before.
            id = emoInfo.ID;
        }

        if (BaseData<string, Icontable>.Data.ContainsKey(emoInfo.ID.ToString()) && Icon != null)
        {
            Icon.spriteName = BaseData<string, Icontable>.Data[emoInfo.ID.ToString()].IconID.ToString();

            UIAtlasLoader.LoadAtlas("UIicon_04", Icon, this);

        }


    }

    public void OnClick()
    {
        if (true == IsClickTime())
        {
            OBDATEC.ClientPlugin.PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
            playerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.ChatCmd, (byte)OBDATEC.Protocol.EntityBase.ChatChannel.Face, id.ToString(), string.Empty);

            BasePlayerInfoMediator<MainUIMediator>.Instance.EmoID = id;
            if (SceneManager.Instance.CurrentSceneType == SceneType.BattlePrepare)
            {
                // The tweens sit on the object three levels above this cell.
                UITweener[] tweenGroup = transform.parent.transform.parent.transform.parent.GetComponents<UITweener>();
                for (int i = 0; i < tweenGroup.Length; i++)
                {
                    tweenGroup[i].PlayReverse();
                }
            }
            else if (SceneManager.Instance.IsBattleMap())//已经进入战斗了
            {
                BattleChatUI.Instance.EmotionTween(false);
            }
        }
    }

    private static readonly float DefaultDelayClickTime = 0.1f;
    private float _delayClickTime;
    override public void Update()
    {
        base.Update();
        _delayClickTime -= Time.deltaTime;
    }

    /// <summary>
    /// The countdown starts at 0, so the first click passes. Each accepted click rearms it to 0.1
    /// s, so a second click 0.05 s later is ignored.
    /// </summary>
    private bool IsClickTime()
    {
        if (_delayClickTime <= 0f)
        {
            _delayClickTime = DefaultDelayClickTime;
            return true;
        }

        return false;
    }

}
