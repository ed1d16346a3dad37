/*
 * Runs the battle chat window. It keeps up to 1000 received messages and shows those whose channel
 * is accepted as colored lines in a UITextList, also pushing each line to BattleChatUI as a
 * pop-up. It sends typed text through the main player's RPC and cycles the panel between size
 * presets saved in PlayerPrefs. Incoming chat arrives through ChatMediator's NewChatCallback, is
 * checked against the blacklist, stored and then formatted by DoChatData; filter clicks change the
 * accepted set, and ReloadChat rebuilds the log from the stored history. Instance is assigned in
 * Start, so it is null until this component's Start has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using OBDATEC.ClientPlugin;
using OBDATEC.Protocol.EntityBase;
using OBDATEC.Common;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class BattleChatList : MonoBehaviour
    {
        /// <summary>
        /// History cap for _chatData; once it is reached, OnNewChat drops the oldest entry for each
        /// new one.
        /// </summary>
        private const int _chatsize = 1000;

        private static BattleChatList _instance;
        public static BattleChatList Instance
        {
            get { return _instance; }
        }

        [SerializeField]
        private UIWidget _sizeText;
        [SerializeField]
        private UIWidget _sizeTextBorder;
        [SerializeField]
        private BoxCollider _collider;
        [SerializeField]
        private UITextList _logList;
        [SerializeField]
        private UIWidget _scrollBarF;
        [SerializeField]
        private PlayTweenController _sideBannerTweenController;
        private bool _isSideBannerShow = false;
        [SerializeField]
        private UIInput _inputText;
        [SerializeField]
        private GameObject _inputField;
        [SerializeField]
        private GameObject _inputOKButton;
        private bool _isTweenOn = false;

        [SerializeField]
        private UILabel _chatTargetLabel;
        [SerializeField]
        private BattleChatTargetSelect _whisperTarget;
        [SerializeField]
        private GameObject _whisperTargetObject;
        [SerializeField]
        private UIInput _whisperTargetLabel;
        

        /// <summary>
        /// Set once _chatData first reaches _chatsize; from then on every new message evicts the
        /// oldest.
        /// </summary>
        private bool _isChatfull = false;

        private List<ListData> _chatData = new List<ListData>();
        /// <summary>
        /// Accepted channel numbers as boxed bytes, built by ChannelInit and toggled by
        /// OnClickFilter. Lookups must pass a byte, since a boxed int or enum never equals a boxed
        /// byte.
        /// </summary>
        private ArrayList _acceptChannel;
        private int _chatCurrentSize;
        /// <summary>
        /// Last visibility reported by the UI visibility event; whisper messages only step the size
        /// preset while this is true.
        /// </summary>
        private bool _isVisible;
        private bool _isWhisperSet = false;
        /// <summary>
        /// Sent as the whisper target with every message, but refreshed from the name field only
        /// when the whisper channel is selected.
        /// </summary>
        private string _targetPlayer = string.Empty;
        /// <summary>
        /// The main player's info, fetched lazily on the first send and reused after that.
        /// </summary>
        private PlayerInfo _pinfo;

        /// <summary>
        /// Local position saved by TextboardReposition before lifting the board, restored when it
        /// is turned off.
        /// </summary>
        private Vector3 _prevPosition;

        void Awake()
        {
            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
            if (_inputText is UIInputKeyboardHelper)
            {
                (_inputText as UIInputKeyboardHelper).OnSelectCallback += OnInputSelect;
            }
            if (_whisperTargetLabel is UIInputKeyboardHelper)
            {
                (_whisperTargetLabel as UIInputKeyboardHelper).OnSelectCallback += OnInputSelect;
            }
        }

        void OnDestroy()
        {
            // Each unsubscribe happens only if its singleton still exists.
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            }
            if (BasePlayerInfoMediator<ChatMediator>.IsExistInstance)
            {
                BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback -= OnNewChat;
            }
        }

		void Start ()
        {
            BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback += OnNewChat;
        
            _instance = this;
            _logList.Clear();
            // OnClickFilter, ReloadChat and DoChatData all read _acceptChannel, so it must be
            // built here before any filter click or chat line is handled.
            ChannelInit();
            SetSize();
            _inputOKButton.SetActive(false);
            UIUtility.TurnAll(_whisperTargetObject, false);
		}
        public void OnClickFilterButton()
        {
            _sideBannerTweenController.PlayTweeners(!_isSideBannerShow);
            _isSideBannerShow = !_isSideBannerShow;
        }

        public void SelectChatTarget(BattleChatTargetSelect info)
        {
            _chatTargetLabel.text = info.LabelInfo.text;
            _chatTargetLabel.color = info.LabelInfo.color;

            _sideBannerTweenController.PlayTweeners(false);
            _isSideBannerShow = false;

            // Only the SecretFrom target switches input into whisper mode and enables the name
            // field with its collider; every other target hides them.
            if (info.TargetChannel == OBDATEC.Protocol.EntityBase.ChatChannel.SecretFrom)
            {
                SetWhisperChange(true);
                ChatUtility.TurnWidgets(_whisperTargetObject, true);
                ChatUtility.TurnCollider(_whisperTargetObject, true);
            }
            else
            {
                SetWhisperChange(false);
                ChatUtility.TurnWidgets(_whisperTargetObject, false);
                ChatUtility.TurnCollider(_whisperTargetObject, false);
            }
            // The saved channel number is sent with each message by OnClickSendMessage and read at
            // Start by BattleChatInuptController and BattleChatTargetSelect.
            PlayerPrefs.SetInt(ChatUtility.SelectChannel, (int)info.TargetChannel);
        }

        public void OnClickSizeButton()
        {
            OnSizeButton();
        }

        public void OnClickSpeakButton()
        {
            InputBoxTweenPlay();
        }

        public void OnClickCloseChatButton()
        {
            BattleChatUI.Instance.OnClickChannelButton();
        }

        public void OnClickFilter(BattleChatFilter filter)
        {
            // The casts to byte matter because _acceptChannel holds boxed bytes, so checking or
            // removing the enum itself would never match. The saved 0 or 1 is read back by
            // ChannelInit and BattleChatFilter.
            if (_acceptChannel.Contains((byte)filter.Channel))
            {
                _acceptChannel.Remove((byte)filter.Channel);
                PlayerPrefs.SetInt(filter.Channel.ToString(), 0);
            }
            else
            {
                _acceptChannel.Add((byte)filter.Channel);
                PlayerPrefs.SetInt(filter.Channel.ToString(), 1);
            }

            // Rebuilds the log so lines from the changed channel appear or disappear at once.
            ReloadChat();
        }

        public void OnClickSendMessage()
        {
            if (_inputText != null && _inputText.value.Length > 0)
            {																		
				if(null == this._pinfo && null != MainPlayerInfoComponent.Current && null != MainPlayerInfoComponent.Current.Info)
				{
					this._pinfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
				}
				if(null != this._pinfo)
				{
	                // A saved channel of 0 is treated as whisper, and the target name is taken
	                // from the name field. A missing key reads as 2 here, unlike the 3 used by the
	                // other readers.
	                if (PlayerPrefs.GetInt(ChatUtility.SelectChannel, 2)==0)
	                {
	                    _targetPlayer = _whisperTargetLabel.value;
	                    this._pinfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.ChatCmd, (byte)PlayerPrefs.GetInt(ChatUtility.SelectChannel, 2), _inputText.value, _targetPlayer);
	                }
	                else
	                {
	                    this._pinfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.ChatCmd, (byte)PlayerPrefs.GetInt(ChatUtility.SelectChannel, 2), _inputText.value, _targetPlayer);
	                }
					// Every message is also sent as a GM command, whatever channel is selected.
					this._pinfo.SendRPCSendGMCommand(_inputText.value);
					
					// Example: "setspeed 5" loses the word and leaves " 5", which float.Parse
					// accepts despite the leading space, so Speed becomes 5. A remainder that is
					// not a number makes float.Parse throw, and the input field is then not
					// cleared.
					if(_inputText.value.Contains("setspeed"))
					{							
						string tmpStr = _inputText.value.Replace("setspeed", string.Empty);
						float tmpValue = float.Parse(tmpStr);									
						
						TouchScriptController tempTouchScriptController = GameObject.Find("MainPlayerInfo").GetComponent<TouchScriptController>();
		                tempTouchScriptController.Speed  = tmpValue;
					}									
					_inputText.value = string.Empty;
		        }
            }
        }

        public void TextboardReposition(Rect rect, bool isOn)
        {
            // Lifts the board by rect.height when on and restores the saved position when off. Two
            // on calls in a row save the already lifted position, so the next off returns only to
            // that.
            if (isOn)
            {
                _prevPosition = gameObject.transform.localPosition;
                Vector3 pos = _prevPosition;
                pos.y += rect.height;
                gameObject.transform.localPosition = pos;
                Debug.Log("[" + this + ".TextboardReposition] _prevPosition = " + _prevPosition);
                Debug.Log("[" + this + ".TextboardReposition] gameObject.transform.localPosition = " + gameObject.transform.localPosition);
            }
            else
            {
                gameObject.transform.localPosition = _prevPosition;
            }
        }

        public void SetUpWhisperTarget(string targetName)
        {
            // Without _whisperTarget only the name is filled in; with it, selecting that button
            // also switches the input to whisper mode.
            _whisperTargetLabel.value = targetName;
            if (_whisperTarget != null)
            {
                SelectChatTarget(_whisperTarget);
            }
        }
        #region Private Method

        private void TurnObj(bool isOpen)
        {
            UIUtility.TurnAll(_sizeText.gameObject, isOpen);
            UIUtility.TurnAll(_sizeTextBorder.gameObject, isOpen);
            UIUtility.TurnAll(_collider.gameObject, isOpen);
            UIUtility.TurnAll(_scrollBarF.gameObject, isOpen);
        }

        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            // The flag is kept for every type, but only type 0 shows or hides the window;
            // ViewZoomPage sends type 0 with false.
            _isVisible = isVisible;
            if (type == 0)
            {
                UIUtility.TurnAll(gameObject, isVisible);
                TurnObj(isVisible);
            }
        }

        private void OnNewChat(byte channel, string talker, string tarName, string talkString)
        {
            #region BlackList

            // A message whose talker equals any blacklist entry's name, by culture-sensitive
            // string comparison, is dropped before it is stored.
            ArrayList blacklist = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyBlcakList;
            foreach (var enery in blacklist)
            {
                FriendData s = enery as FriendData;
                if (s.Name.CompareTo(talker) == 0) return;
            }
            #endregion

            ListData listData = new ListData();
            listData.Channel = channel;
            listData.Talker = talker;
            listData.TarName = tarName;
            listData.TalkString = talkString;

            // Example: the 1000th message sets _isChatfull; the 1001st is added and index 0 is
            // removed, so the count stays at 1000 from then on.
            _chatData.Add(listData);
            if (_isChatfull)
            {
                _chatData.RemoveAt(0);
            }
            else if (_chatData.Count >= _chatsize)
            {
                _isChatfull = true;
            }

            // Only the new message is drawn; the rest of the log is left as it is.
            DoChatData(listData);
        }

        private void ReloadChat()
        {
            _logList.Clear();
            // Walks back from the newest entry until 100 displayable messages are counted or the
            // history runs out, leaving start at the oldest of them. SecretFrom counts only when
            // SecretTo is accepted too, mirroring DoChatData. Example: with 300 stored and the
            // 100th-newest accepted message at index 180, entries 180 to 299 are replayed in
            // order, and DoChatData skips the rejected ones.
            int start = _chatData.Count;
            for(int iWork = 0; start > 0 && iWork < 100; )
            {
                start--;
                ListData d = _chatData[start];
                if(_acceptChannel.Contains(d.Channel) && (d.Channel != (byte)ChatChannel.SecretFrom || _acceptChannel.Contains((byte)ChatChannel.SecretTo)))
                {
                    iWork++;
                }
            }
            for(int i = start; i < _chatData.Count; i++)
            {
                DoChatData(_chatData[i]);
            }
        }

        private bool DoChatData(ListData data)
        {
            // Nothing is drawn unless the message's own channel is accepted; some cases below also
            // need a second channel.
            if (_acceptChannel.Contains(data.Channel))
            {
                string str = string.Empty;
                switch (data.Channel)
                {
                    case (byte)ChatChannel.SecretFrom:
                    // SecretFrom lines show only when SecretTo is also accepted. They are prefixed
                    // with "> " and carry the target name rather than the talker.
                    if  (_acceptChannel.Contains((byte)ChatChannel.SecretTo))
                    {
                        // While the window is visible and the saved size value is 0, a whisper
                        // steps the size preset through OnSizeButton.
                        if (_isVisible && PlayerPrefs.GetInt(ChatUtility.ChatSize, 6) == 0)
                        {
                            OnSizeButton();
                        }
                        str = BaseData<string, Constant>.Data["ChatTextColor"].Value09 + "> ";
                        str = str + data.TarName + ":" + data.TalkString+ "[-]";
                    }
                    else
                    {
                        return false;
                    }
                    break;

                    case (byte)ChatChannel.SecretTo:													
                    if (_isVisible && PlayerPrefs.GetInt(ChatUtility.ChatSize, 6) == 0)
                    {
                        OnSizeButton();
                    }
                    str = BaseData<string, Constant>.Data["ChatTextColor"].Value10;
                    str = str + data.Talker + ":" + data.TalkString + "[-]";
                    break;

                    // Area uses General's color and is shown only when General is accepted.
                    case (byte)ChatChannel.Area:
                    case (byte)ChatChannel.General:
                    if (_acceptChannel.Contains((byte)ChatChannel.General))
                    {
                        str = BaseData<string, Constant>.Data["ChatTextColor"].Value12;
                        str = str + data.Talker + ":" + data.TalkString + "[-]";
                    }
                    break;

                    case (byte)ChatChannel.Team:
                    if (_acceptChannel.Contains((byte)ChatChannel.Team))
                    {
                        str = BaseData<string, Constant>.Data["ChatTextColor"].Value13;
                        str = str + data.Talker + ":" + data.TalkString + "[-]";
                    }
                    break;

                    case (byte)ChatChannel.Clan:
                    if (_acceptChannel.Contains((byte)ChatChannel.Clan))
                    {
                        str = BaseData<string, Constant>.Data["ChatTextColor"].Value14;
                        str = str + data.Talker + ":" + data.TalkString + "[-]";
                    }
                    break;

                    // Motion
                    case (byte)ChatChannel.Face:
                    int motionId;
                    // Face messages carry a motion id as text, and only an id that parses and
                    // exists in the EMotion table produces a line from its localized template,
                    // filled with the talker and target names.
                    if (int.TryParse(data.TalkString, out motionId) && BaseData<int, EMotion>.Data.ContainsKey(motionId))
                    {
                        str = BaseData<string, Constant>.Data["SystemTextColor"].Value09;
                        str = str + string.Format(Localization.Get(BaseData<int, EMotion>.Data[motionId].NTarID), data.Talker,data.TarName) + "[-]";
                    }
                    break;

                    // 指令回覆
                    case (byte)ChatChannel.GM1:														
                    str = BaseData<string, Constant>.Data["SystemTextColor"].Value10;
                    str = str + data.TalkString + "[-]";
                    // Unlike the whisper cases, GM1 and GM2 step the size preset even when the
                    // window is hidden.
                    if (PlayerPrefs.GetInt(ChatUtility.ChatSize, 6) == 0)
                    {
                        OnSizeButton();
                    }
                    break;

                    // 系統廣播
                    case (byte)ChatChannel.GM2:														
                    str = BaseData<string, Constant>.Data["SystemTextColor"].Value11;
                    // The talker prefix is added only when a talker name is present.
                    if (data.Talker.Length > 0)
                        str = str+data.Talker+":";
                    str = str + data.TalkString + "[-]";
                    if (PlayerPrefs.GetInt(ChatUtility.ChatSize, 6) == 0)
                    {
                        OnSizeButton();
                    }
                    break;
                    
                    // 寵物對話
                    case (byte)ChatChannel.GM3:														
                    str = BaseData<string, Constant>.Data["SystemTextColor"].Value12;
                    str = string.Empty;
                    str = str + data.TalkString + "[-]";
                    break;
                }

                // Each DisableWord entry is replaced with "****" across the whole formatted line,
                // color code and names included.
                foreach (var v in BaseData<int, DisableWord>.Data)
                {
                    str = str.Replace(v.Value.word, "****");
                    
                }
                _logList.Add(str);
                BattleChatUI.Instance.PopUpSetNewText(str);
                return true;
            }

            return false;
        }

        private void SetSize()
        {
            // TurnObj(true) shows the size widgets first, so applying a size also makes them
            // visible even if the UI was hidden.
            TurnObj(true);

            // The saved value, 6 when missing, picks the dimensions from
            // TextDisplaySetByChatSizeSet.
            ChatUtility.ChatSizeSet mySet = (ChatUtility.ChatSizeSet)PlayerPrefs.GetInt(ChatUtility.ChatSize, 6);

            DisplayerSetUp(ChatUtility.TextDisplaySetByChatSizeSet[mySet]);
        }

        private void OnSizeButton()
        {
            ChatUtility.ChatSizeSet newSet = (ChatUtility.ChatSizeSet)PlayerPrefs.GetInt(ChatUtility.ChatSize, 6);

            // Steps the saved preset: Small saves 2, Middle saves 6 and Large saves 1, while any
            // other saved value is left as is. SetSize then applies whatever is saved.
            switch (newSet)
            {
                case ChatUtility.ChatSizeSet.Small:
                    PlayerPrefs.SetInt(ChatUtility.ChatSize, 2);
                    break;

                case ChatUtility.ChatSizeSet.Middle:
                    PlayerPrefs.SetInt(ChatUtility.ChatSize, 6);
                    break;

                case ChatUtility.ChatSizeSet.Large:
                    PlayerPrefs.SetInt(ChatUtility.ChatSize, 1);
                    break;
            }
            SetSize();
        }

        private void DisplayerSetUp(ChatUtility.TextDisplaySet set)
        {
            // Text, border and collider take the same preset so the clickable area matches the
            // visible box.
            _sizeText.SetDimensions(set.Width, set.Height);
            _sizeTextBorder.SetDimensions(set.Width, set.Height);
            _collider.size = set.ColliderSize;
            _collider.center = set.ColliderCenter;
            _scrollBarF.SetDimensions(set.ScrollWidth, set.ScrollHeight);
        }

        private void ChannelInit()
        {
            _acceptChannel = new ArrayList();

            // Channels 0 to 10 are read by enum name, and a channel with no saved key defaults to
            // 1 and is accepted. i is added as a byte, the type every later lookup must use.
            for (byte i = 0; i < 11; i++)
            {
                if (PlayerPrefs.GetInt(((ChatChannel)i).ToString(), 1) == 1)
                {
                    _acceptChannel.Add(i); 
                }
            }
            _chatCurrentSize=PlayerPrefs.GetInt(ChatUtility.ChatSize, 6);
        }
        
        private void InputBoxTweenPlay()
        {
            BattleChatInuptController.Instance.TurnNormalInput();
        }

        private void SetWhisperChange(bool isWhisper)
        {
            BattleChatInuptController.Instance.ChangeWhisperState(isWhisper);
        }

        private void OnInputSelect(bool isSelected)
        {
            
        }
        #endregion
    }
}
