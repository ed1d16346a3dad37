/*
 * Drives the chat log panel. Start builds the set of shown channels from stored preferences and
 * lays out the panel. ChatMediator's NewChatCallback then feeds OnNewChat, which drops blacklisted
 * talkers, keeps a capped history and formats each line through DoChatData into the scroll list
 * and a short resident log. The filter buttons toggle channels and ReloadChat rebuilds the list
 * from history, while MyChat sends typed text through the player info RPCs. The panel size is a
 * stored preference cycling through 1, 2 and 6, applied by InitSize or OnSizeButton.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using OBDATEC.Common;
using Zenlebex.Framework.ProtocolContract.Chat;

namespace OBDATEC
{
    public class ChatList : MonoBehaviour
    {
        public UIWidget SizeText;
        public UIWidget SizeTextBorder;
        public UIWidget InputRange;
        public UIWidget ScrollBarF;
        /// <summary>
        /// Gates the five filter toggles in the order normal, team, clan, area, private. Start
        /// clears all five, so a toggle does nothing until other code sets its entry true.
        /// </summary>
        public bool[] Isbegin = new bool[5];
        public BoxCollider Collider;
        public UIInput InputText;
        public UITextList Chatlist;
        /// <summary>
        /// Channel ids whose messages are shown. DoChatData and ReloadChat test membership here,
        /// and the filter toggles add or remove ids while mirroring the choice to PlayerPrefs.
        /// </summary>
        public ArrayList Channel;
        /// <summary>
        /// Whisper target parsed by MyChat. It persists between sends and goes out with every chat
        /// RPC, not only private ones.
        /// </summary>
        public string TarName = string.Empty;
        public GameObject Slide;
        public UIWidget[] Widgets = new UIWidget[6];
        public UILabel[] Labels = new UILabel[6];
        /// <summary>
        /// Indicator objects for the five filter toggles, in the same index order as Isbegin.
        /// </summary>
        public GameObject[] TalkFilterObj = new GameObject[5];
        public GameObject ResidentLogRoot;
        /// <summary>
        /// Labels for the short overlay log. Index 0 holds the newest line, and each new line
        /// pushes older ones toward the end.
        /// </summary>
        public UILabel[] ResidentLog;
        /// <summary>
        /// Seconds the resident log stays up after its last line; Update hides the root once that
        /// time passes.
        /// </summary>
        public float ResidentLogRemain = 60;

        /// <summary>
        /// PlayerPrefs keys. The per-channel keys store 1 for shown and 0 for hidden, and an absent
        /// key counts as shown.
        /// </summary>
        private string chatSize = ChatUtility.ChatSize;
        private string selectChannel = ChatUtility.SelectChannel;
        private string secretFrom = ChatUtility.SecretFrom;
        private string secretTo = ChatUtility.SecretTo;
        private string general = ChatUtility.General;
        private string area = ChatUtility.Area;
        private string team = ChatUtility.Team;
        private string clan = ChatUtility.Clan;
        private string face = ChatUtility.Face;
        private string gm1 = ChatUtility.GM1;
        private string gm2 = ChatUtility.GM2;
        private string gm3 = ChatUtility.GM3;
        private string gm4 = ChatUtility.GM4;
        /// <summary>
        /// Maximum number of messages kept in _chatData.
        /// </summary>
        private int chatsize = ChatUtility.ChatsizeCount;
        /// <summary>
        /// Received messages, oldest first. Messages on hidden channels are kept too, so ReloadChat
        /// can show them when that channel is turned back on.
        /// </summary>
        private List<ListData> _chatData = new List<ListData>();
        private PlayerInfo _pinfo;
        /// <summary>
        /// Size saved while the panel is hidden; SetVisible(true) writes it back to PlayerPrefs.
        /// </summary>
        private int _chatSize;
        /// <summary>
        /// Set by SetVisible; whisper lines try to grow the panel only while this is true.
        /// </summary>
        private bool _visible;
        /// <summary>
        /// Set once the history first reaches chatsize; from then on, each new message drops the
        /// oldest.
        /// </summary>
        private bool _isChatfull = false;

        /// <summary>
        /// True when every resident log label is empty; the root is shown only while this is false.
        /// </summary>
        private bool _istmptyResidentLog = true;
        /// <summary>
        /// Deadline after which Update hides the resident log. It starts at construction time, so
        /// the log stays hidden until a first line arrives.
        /// </summary>
        private DateTime _residentLogTimeOut = DateTime.Now;

        public void Awake()
        {
            // OnUIVisiable can deactivate this GameObject; the handler stays registered while the
            // object is inactive, until OnDestroy removes it.
            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
        }

        public void Start()
        {
            // The empty flag is still true here, so this hides the root until _addResidentLog
            // writes a line.
            if (ResidentLogRoot != null)
            {
                ResidentLogRoot.SetActive(!_istmptyResidentLog);
            }

            // Added to the callback's empty delegate beside the battle chat's OnNewChat; OnDestroy
            // removes it.
            BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback += OnNewChat;
            // Each channel is shown unless its stored preference is 0. An absent key defaults to
            // 1, so a first run shows all eleven channels.
            Channel = new ArrayList();
            if (PlayerPrefs.GetInt(secretFrom, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelSecretFrom);
            }
            if (PlayerPrefs.GetInt(secretTo, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelSecretTo);
            }
            if (PlayerPrefs.GetInt(general, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelNormal);
            }
            if (PlayerPrefs.GetInt(area, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelArea);
            }
            if (PlayerPrefs.GetInt(team, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelTeam);
            }
            if (PlayerPrefs.GetInt(clan, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelClan);
            }
            if (PlayerPrefs.GetInt(face, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelEmotion);
            }
            if (PlayerPrefs.GetInt(gm1, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelGM1);
            }
            if (PlayerPrefs.GetInt(gm2, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelGM2);
            }
            if (PlayerPrefs.GetInt(gm3, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelGM3);
            }
            if (PlayerPrefs.GetInt(gm4, 1) == 1)
            {
                Channel.Add(Chat.ChatChannelGM4);
            }
            // Remembered so that SetVisible(true) can restore it; 6 is also the default that
            // InitSize reads.
            _chatSize = PlayerPrefs.GetInt(chatSize, 6);
            for (int i = 0; i < 5; i++)
            {
                Isbegin[i] = false;
            }
            // Applies the layout for the stored size. Values other than 1, 2 or 6 leave the
            // widgets as they were placed.
            InitSize();
        }

        public void Update()
        {
            // This only hides the log; _addResidentLog shows it again when a new line arrives.
            if (_residentLogTimeOut < DateTime.Now) {
                ResidentLogRoot.gameObject.SetActive(false);
            }
        }

        public void OnDestroy()
        {
            // Removes both handlers added in Awake and Start, so no chat or visibility event
            // reaches a destroyed component.
            BasePlayerInfoMediator<ChatMediator>.Instance.NewChatCallback -= OnNewChat;
            Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
        }

        public void InitSize()
        {
            // Size 1 gives a text area 40 high, size 2 gives 70, and size 6 gives 160. In each
            // case the input sits 20 below the text's bottom edge, at -60, -90 and -180.
            switch (PlayerPrefs.GetInt(chatSize, 6))
            {
           
            case 1:
                TurnOnObj();
                SizeText.SetDimensions(470, 40);
                SizeTextBorder.SetDimensions(470, 40);
                InputText.transform.localPosition = new Vector3(400, -60, 0);
                Collider.size = new Vector3(560, 40, 0);
                // Places the collider centre 290 to the right and half its height down, so its top
                // edge sits at y 0. For height 40 this gives a centre of (290, -20).
                Collider.center = Vector3.right * 290 + Vector3.down * Collider.size.y / 2f;
                ScrollBarF.SetDimensions(15, 25);
                InputRange.SetDimensions(530, 40);
                break;
            case 2:
                TurnOnObj();
                SizeText.SetDimensions(470, 70);
                SizeTextBorder.SetDimensions(470, 70);
                InputText.transform.localPosition = new Vector3(400, -90, 0);
                Collider.size = new Vector3(560, 160, 0);
                Collider.center = Vector3.right * 290 + Vector3.down * Collider.size.y / 2f;
                ScrollBarF.SetDimensions(15, 55);
                InputRange.SetDimensions(530, 40);
                break;

            case 6: // 最大
                TurnOnObj();
                SizeText.SetDimensions(470, 160);
                SizeTextBorder.SetDimensions(470, 160);
                InputText.transform.localPosition = new Vector3(400, -180, 0);
                Collider.size = new Vector3(560, 160, 0);
                Collider.center = Vector3.right * 290 + Vector3.down * Collider.size.y / 2f;
                ScrollBarF.SetDimensions(15, 145);
                InputRange.SetDimensions(530, 40);
                break;
        }
        }

        public void OnSizeButton()
        {
            // Cycles the stored size 1 → 2 → 6 → 1 and applies the new layout with the same
            // numbers InitSize uses. A stored value outside these three changes nothing.
            switch (PlayerPrefs.GetInt(chatSize, 6))
            {
            case 1:
                TurnOnObj();
                PlayerPrefs.SetInt(chatSize, 2);
                SizeText.SetDimensions(470, 70);
                SizeTextBorder.SetDimensions(470, 70);
                InputText.transform.localPosition = new Vector3(400, -90, 0);
                Collider.size = new Vector3(560, 160, 0);
                Collider.center = Vector3.right * 290 + Vector3.down * Collider.size.y / 2f;
                ScrollBarF.SetDimensions(15, 55);
                InputRange.SetDimensions(530, 40);
                break;
            case 2:
                TurnOnObj();
                PlayerPrefs.SetInt(chatSize, 6);
                SizeText.SetDimensions(470, 160);
                SizeTextBorder.SetDimensions(470, 160);
                InputText.transform.localPosition = new Vector3(400, -180, 0);
                Collider.size = new Vector3(560, 160, 0);
                Collider.center = Vector3.right * 290 + Vector3.down * Collider.size.y / 2f;
                ScrollBarF.SetDimensions(15, 145);
                InputRange.SetDimensions(530, 40);
                break;

            case 6: // 最小
                PlayerPrefs.SetInt(chatSize, 1);
                TurnOnObj();
                SizeText.SetDimensions(470, 40);
                SizeTextBorder.SetDimensions(470, 40);
                InputText.transform.localPosition = new Vector3(400, -60, 0);
                Collider.size = new Vector3(560, 40, 0);
                Collider.center = Vector3.right * 290 + Vector3.down * Collider.size.y / 2f;
                ScrollBarF.SetDimensions(15, 25);
                InputRange.SetDimensions(530, 40);
                break;
        }
        }

        public void MyChat()
        {
            // Empty input sends nothing and leaves the field open.
            if (InputText != null && InputText.value.Length > 0)
            {
                // The player info is looked up lazily and cached. If it is still unavailable, the
                // message is neither sent nor cleared.
                if (_pinfo == null && MainPlayerInfoComponent.Current != null &&
                    MainPlayerInfoComponent.Current.Info != null)
                {
                    _pinfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                }
                if (_pinfo != null)
                {
                    if (PlayerPrefs.GetInt(selectChannel, 2) == Chat.ChatChannelSecretFrom)
                    {
                        // For whispers, the first space-separated word is the target and the rest
                        // is rebuilt with a space after every part. "Bob hi there" gives TarName
                        // "Bob" and message "hi there ". A double space keeps an empty part, so
                        // "Bob  hi" gives " hi ".
                        char[] sper = { ' ' };
                        string message = InputText.value;
                        string[] sArray = message.Split(sper);
                        int i = 0;
                        foreach (string s in sArray)
                        {
                            if (i == 0)
                            {
                                TarName = sArray[0];
                                message = string.Empty;
                            }
                            else
                            {
                                message = message + s + " ";
                            }

                            i++;
                        }

                        // The stored channel is cast to byte for the RPC, and an unset selection
                        // reads as 2.
                        _pinfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.ChatCmd, (byte)PlayerPrefs.GetInt(selectChannel, 2), message, TarName);
                    }
                    else
                    {
                        _pinfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.ChatCmd, (byte)PlayerPrefs.GetInt(selectChannel, 2), InputText.value,
                            TarName);
                    }

                    // Every sent line is also passed to SendRPCSendGMCommand, whatever the
                    // channel.
                    _pinfo.SendRPCSendGMCommand(InputText.value);
                    // A line containing setspeed has that text removed and the rest parsed as a
                    // float. So "setspeed 5" sets the speed of the TouchScriptController on the
                    // MainPlayerInfo object to 5. Text that does not parse throws, leaving the
                    // input uncleared.
                    if (InputText.value.Contains("setspeed"))
                    {
                        string temp = InputText.value.Replace("setspeed", string.Empty);
                        float s = float.Parse(temp);
                        TouchScriptController tsc =
                            GameObject.Find("MainPlayerInfo").GetComponent<TouchScriptController>();
                        tsc.Speed = s;
                    }

                    // Clearing and hiding the input ends the send; OnClickAgain or a channel
                    // button reopens it.
                    InputText.value = string.Empty;
                    InputText.gameObject.SetActive(false);
                }
            }
        }

        public void OnClickAgain()
        {
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        public void OnClickNormal()
        {
            // The channel buttons only store the send channel and open the input; the next MyChat
            // reads that channel back from PlayerPrefs.
            PlayerPrefs.SetInt(selectChannel, Chat.ChatChannelNormal);
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        public void OnClickTeam()
        {
            PlayerPrefs.SetInt(selectChannel, Chat.ChatChannelTeam);
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        public void OnClickClan()
        {
            PlayerPrefs.SetInt(selectChannel, Chat.ChatChannelClan);
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        public void OnClickArea()
        {
            PlayerPrefs.SetInt(selectChannel, Chat.ChatChannelArea);
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        public void OnClickPrivate()
        {
            // Private sends use SecretFrom, and MyChat then expects the target name as the first
            // word.
            PlayerPrefs.SetInt(selectChannel, Chat.ChatChannelSecretFrom);
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        public void OnClickNormalChannel()
        {
            // Each filter toggle flips one channel's membership, stores 1 or 0 under its key,
            // shows or hides its indicator and rebuilds the list. It does nothing while its
            // Isbegin entry is false.
            if (Isbegin[0] == true)
            {
                if (Channel.Contains(Chat.ChatChannelNormal))
                {
                    Channel.Remove(Chat.ChatChannelNormal);
                    PlayerPrefs.SetInt(general, 0);
                    TalkFilterObj[0].SetActive(false);
                    ReloadChat();
                }
                else
                {
                    Channel.Add(Chat.ChatChannelNormal);
                    PlayerPrefs.SetInt(general, 1);
                    TalkFilterObj[0].SetActive(true);
                    ReloadChat();
                }
            }
        }

        public void OnClickTeamChannel()
        {
            if (Isbegin[1] == true)
            {
                if (Channel.Contains(Chat.ChatChannelTeam))
                {
                    Channel.Remove(Chat.ChatChannelTeam);
                    PlayerPrefs.SetInt(team, 0);
                    TalkFilterObj[1].SetActive(false);
                    ReloadChat();
                }
                else
                {
                    Channel.Add(Chat.ChatChannelTeam);
                    PlayerPrefs.SetInt(team, 1);
                    TalkFilterObj[1].SetActive(true);
                    ReloadChat();
                }
            }
        }

        public void OnClickClanChannel()
        {
            if (Isbegin[2] == true)
            {
                if (Channel.Contains(Chat.ChatChannelClan))
                {
                    Channel.Remove(Chat.ChatChannelClan);
                    PlayerPrefs.SetInt(clan, 0);
                    TalkFilterObj[2].SetActive(false);
                    ReloadChat();
                }
                else
                {
                    Channel.Add(Chat.ChatChannelClan);
                    PlayerPrefs.SetInt(clan, 1);
                    TalkFilterObj[2].SetActive(true);
                    ReloadChat();
                }
            }
        }

        public void OnClickAreaChannel()
        {
            if (Isbegin[3] == true)
            {
                if (Channel.Contains(Chat.ChatChannelArea))
                {
                    Channel.Remove(Chat.ChatChannelArea);
                    PlayerPrefs.SetInt(area, 0);
                    TalkFilterObj[3].SetActive(false);
                    ReloadChat();
                }
                else
                {
                    Channel.Add(Chat.ChatChannelArea);
                    PlayerPrefs.SetInt(area, 1);
                    TalkFilterObj[3].SetActive(true);
                    ReloadChat();
                }
            }
        }

        public void OnClickPrivateChannel()
        {
            if (Isbegin[4] == true)
            {
                // This toggle changes SecretTo only. DoChatData and ReloadChat also hide
                // SecretFrom lines while SecretTo is off, so this one toggle governs whispers in
                // both directions.
                if (Channel.Contains(Chat.ChatChannelSecretTo))
                {
                    Channel.Remove(Chat.ChatChannelSecretTo);
                    PlayerPrefs.SetInt(secretTo, 0);
                    TalkFilterObj[4].SetActive(false);
                    ReloadChat();
                }
                else
                {
                    Channel.Add(Chat.ChatChannelSecretTo);
                    PlayerPrefs.SetInt(secretTo, 1);
                    TalkFilterObj[4].SetActive(true);
                    ReloadChat();
                }
            }
        }

        /// <summary>
        /// Prefills the target followed by a space, so MyChat's whisper split picks the name as the
        /// first word; "Bob" becomes "Bob ".
        /// </summary>
        public void TalkTo(string tarName)
        {
            OnClickPrivate();
            InputText.value = tarName + " ";
            InputText.gameObject.SetActive(true);
            InputText.isSelected = true;
        }

        /// <summary>
        /// Hiding saves the current size and switches off the panel widgets. Showing writes that
        /// size back and reapplies it through InitSize.
        /// </summary>
        public void SetVisible(bool visible)
        {
            _visible = visible;
            if (visible)
            {
                PlayerPrefs.SetInt(chatSize, _chatSize);
                InitSize();
            }
            else
            {
                _chatSize = PlayerPrefs.GetInt(chatSize, 6);
                TurnOffObj();
            }
        }

        /// <summary>
        /// TurnOnObj and TurnOffObj switch the same four objects; the input field is handled
        /// separately.
        /// </summary>
        private void TurnOnObj()
        {
            SizeText.gameObject.SetActive(true);
            SizeTextBorder.gameObject.SetActive(true);
            Collider.gameObject.SetActive(true);
            ScrollBarF.gameObject.SetActive(true);
        }

        private void TurnOffObj()
        {
            SizeText.gameObject.SetActive(false);
            SizeTextBorder.gameObject.SetActive(false);
            Collider.gameObject.SetActive(false);
            ScrollBarF.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rebuilds from stored history the newest 100 displayed lines, oldest first.
        /// Filtered-out messages do not count toward the 100.
        /// </summary>
        private void ReloadChat()
        {
            Chatlist.Clear();
            // Walks backward and counts only lines that would display, using the same whisper rule
            // as DoChatData. With 150 stored lines, all shown, it stops at start 50.
            int start = _chatData.Count;
            for (int count = 0; start > 0 && count < 100; )
            {
                ListData data = _chatData[--start];
                if (Channel.Contains(data.Channel) && (data.Channel != Chat.ChatChannelSecretFrom || Channel.Contains(Chat.ChatChannelSecretTo)))
                {
                    ++count;
                }
            }
            // Replays from start to the end and lets DoChatData drop filtered entries. Because
            // DoChatData also feeds the resident log, the replayed lines rewrite that log too.
            for (int i = start; i < _chatData.Count; i++)
            {
                DoChatData(_chatData[i]);
            }
        }

        private void OnNewChat(byte channel, string talker, string tarName, string talkString)
        {
            //黑名单

            ArrayList myBlackList = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyBlcakList;
            // A talker whose name compares equal to the Name of any blacklist entry is dropped
            // before being stored or shown.
            IEnumerator it = myBlackList.GetEnumerator();
            while (it.MoveNext())
            {
                FriendData data = it.Current as FriendData;
                if (data.Name.CompareTo(talker) == 0)
                {
                    return;
                }
            }

            // The message is stored before filtering, so one on a hidden channel still enters
            // history.
            ListData data_copy = new ListData();
            data_copy.Channel = channel;
            data_copy.Talker = talker;
            data_copy.TarName = tarName;
            data_copy.TalkString = talkString;
            _chatData.Add(data_copy);
            // Caps history at chatsize. Once the count first reaches it, the flag is set, and each
            // later add removes the oldest. With chatsize 3, a fourth message briefly makes 4
            // entries, then index 0 is dropped.
            if (_isChatfull)
            {
                _chatData.RemoveAt(0);
            }
            else if (_chatData.Count >= chatsize)
            {
                _isChatfull = true;
            }
            DoChatData(data_copy);
        }

        /// <summary>
        /// Returns true only when the channel is in Channel and a line was added to the list.
        /// </summary>
        private bool DoChatData(ListData data)
        {
            // Channels outside Channel produce no line and no resident log entry.
            if (Channel.Contains(data.Channel))
            {
                string text = string.Empty;

                switch (data.Channel)
                {
                // Own whispers show as "> target:text" with the stored message's target. They
                // appear only while SecretTo is also enabled.
                case Chat.ChatChannelSecretFrom:
                    // private
                    if (Channel.Contains(Chat.ChatChannelSecretTo))
                    {
                        if (_visible && PlayerPrefs.GetInt(chatSize, 6) == 0)
                        OnSizeButton();
                        text = Constant.Data["ChatTextColor"].Value09 + "> ";
                        text = text + data.TarName + ":" + data.TalkString + "[-]";
                    }
                    else
                    {
                        return false;
                    }

                    break;
                case Chat.ChatChannelSecretTo:
                    if (_visible && PlayerPrefs.GetInt(chatSize, 6) == 0)
                    OnSizeButton();
                    // Incoming whispers show the sender rather than the target. Each colour prefix
                    // is closed by [-], NGUI's end of a colour tag.
                    text = Constant.Data["ChatTextColor"].Value10;
                    text = text + data.Talker + ":" + data.TalkString + "[-]";
                    break;
                case Chat.ChatChannelNormal:
                    text = Constant.Data["ChatTextColor"].Value11;
                    text = text + data.Talker + ":" + data.TalkString + "[-]";
                    break;
                case Chat.ChatChannelArea:
                    text = Constant.Data["ChatTextColor"].Value12;
                    text = text + data.Talker + ":" + data.TalkString + "[-]";
                    break;
                case Chat.ChatChannelTeam:
                    text = Constant.Data["ChatTextColor"].Value13;
                    text = text + data.Talker + ":" + data.TalkString + "[-]";
                    break;
                case Chat.ChatChannelClan:
                    text = Constant.Data["ChatTextColor"].Value14;
                    text = text + data.Talker + ":" + data.TalkString + "[-]";
                    break;
                case Chat.ChatChannelEmotion:

                    // The message text is an emote id. The localized format gets the talker as {0}
                    // and the message's target as {1}.
                    if(EMotion.Data.ContainsKey(int.Parse(data.TalkString))){
                        text = Constant.Data["SystemTextColor"].Value09;
                        text = text + string.Format(Localization.Get(EMotion.Data[int.Parse(data.TalkString)].NTarID), data.Talker,data.TarName) + "[-]";
                    }
                    // A non-numeric emote id makes int.Parse throw. An unknown id skips the block
                    // above, so an empty line still goes to the list and the resident log.
                    break;
                case Chat.ChatChannelGM1:
                    // GM1 lines show only the message text, with no talker; ChatMediator's debug
                    // error reports arrive on this channel.
                    text = Constant.Data["SystemTextColor"].Value10;
                    text = text + data.TalkString + "[-]";
                    if (PlayerPrefs.GetInt(chatSize, 6) == 0)
                        OnSizeButton();
                    break;
                case Chat.ChatChannelGM2:
                    text = Constant.Data["SystemTextColor"].Value11;
                    // The talker prefix appears only when a talker is given.
                    if (data.Talker.Length > 0)
                    {
                        text = text + data.Talker + ":";
                    }

                    text = text + data.TalkString + "[-]";
                    if (PlayerPrefs.GetInt(chatSize, 6) == 0)
                        OnSizeButton();
                    break;
                case Chat.ChatChannelGM3:
                    text = Constant.Data["SystemTextColor"].Value12;
                    text = string.Empty;
                    text = text + data.TalkString + "[-]";
                    break;
                }

                // Each listed word is replaced by four asterisks whatever its length.
                // string.Contains and Replace match ordinally, so case must match exactly.
                foreach (KeyValuePair<int, DisableWord> p in DisableWord.Data)
                {
                    if (text.Contains(p.Value.word))
                    {
                        text = text.Replace(p.Value.word, "****");
                    }
                }

                Chatlist.Add(text);

                _addResidentLog(text);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The deadline is pushed out even when no labels are assigned.
        /// </summary>
        private void _addResidentLog(string line) {
            _residentLogTimeOut = DateTime.Now.AddSeconds(ResidentLogRemain);

            if (ResidentLog == null) {
                return;
            }
            _istmptyResidentLog = true;
            // Shifts each label's text one slot toward the end, dropping the last, and recomputes
            // the empty flag from the shifted texts. With three labels holding A, B, C, a new line
            // D leaves D, A, B.
            for (int i = ResidentLog.Length - 1; i > 0; i--) {
                ResidentLog[i].text = ResidentLog[i - 1].text;
                if (string.IsNullOrEmpty(ResidentLog[i].text) == false) {
                    _istmptyResidentLog = false;
                }
            }
            ResidentLog[0].text = line;
            if (string.IsNullOrEmpty(ResidentLog[0].text) == false) {
                _istmptyResidentLog = false;
            }

            // Reshows the root after Update has hidden it, since any non-empty line clears the
            // empty flag.
            if (ResidentLogRoot != null) {
                ResidentLogRoot.SetActive(!_istmptyResidentLog);
            }
        }

        /// <summary>
        /// Reacts only to the chat mode button, switching this object and Slide together.
        /// </summary>
        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            if (type == (int)EModeButton.Chat)
            {
                gameObject.SetActive(isVisible);
                Slide.SetActive(isVisible);
            }
        }
    }
}
