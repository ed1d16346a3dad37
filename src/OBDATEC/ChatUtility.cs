/*
 * Holds shared chat settings: string keys for chat states, channels and GM states, each holding
 * its own field name as its value, and a table of chat frame layouts looked up by ChatSizeSet.
 * Each TextDisplaySet gives one size mode's frame size, scroll bar size, input area size and the
 * size and centre of the collider used for sliding inside the frame. TurnWidgets and TurnCollider
 * are thin wrappers over UIUtility.TurnAll.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// In the layout table ScrollHeight is always Height minus 15 (40, 70 and 160 give 25, 55 and
    /// 145), and a collider 430 wide centred at x 230 spans x 15 to 445. No entry sets
    /// LocalPosition, so it stays the zero vector.
    /// </summary>
    public class ChatUtility
    {
        #region Static field
        /// <summary>
        /// 聊天框开关
        /// </summary>
        public static string ChatSize = "ChatSize";
        
        /// <summary>
        /// 聊天频道选择
        /// </summary>
        public static string SelectChannel = "SelectChannel";
        
        /// <summary>
        /// 密语给自己
        /// </summary>
        public static string SecretFrom = "SecretFrom";
        
        /// <summary>
        /// 自己密语给别人
        /// </summary>
        public static string SecretTo = "SecretTo";
        
        /// <summary>
        /// 世界频道
        /// </summary>
        public static string General = "General";
        
        /// <summary>
        /// 附近频道
        /// </summary>
        public static string Area = "Area";
        
        /// <summary>
        /// 组队频道
        /// </summary>
        public static string Team = "Team";
        
        /// <summary>
        /// 家族频道
        /// </summary>
        public static string Clan = "Clan";
        
        /// <summary>
        /// 表情
        /// </summary>
        public static string Face = "Face";
        
        /// <summary>
        /// GM指令状态
        /// </summary>
        public static string GM1 = "GM1";
        
        /// <summary>
        /// GM指令状态
        /// </summary>
        public static string GM2 = "GM2";

        /// <summary>
        /// GM3 and GM4 are keys like GM1 and GM2 but carry no description of their own.
        /// </summary>
        public static string GM3 = "GM3";

        public static string GM4 = "GM4";

        /// <summary>
        /// 聊天frame展开的貼圖大小
        /// </summary>
        public static int ChatsizeCount = 1000;

        /// <summary>
        /// 顯示模式的對映
        /// </summary>
        public static Dictionary<ChatSizeSet, TextDisplaySet> TextDisplaySetByChatSizeSet = new Dictionary<ChatSizeSet, TextDisplaySet>()
        {
            {     
                ChatSizeSet.Small,
                new TextDisplaySet()
                {
                    Width = 420,//frame寬度
                    Height = 40,//frame高度
                    ColliderSize = new Vector3(430f, 40f, 0f),//框內用來滑動的collider大小
                    ColliderCenter = new Vector3(230f, 20f, 0f),//框內用來滑動的collider位置
                    ScrollWidth = 15,//垂直捲動寬度
                    ScrollHeight = 25, //垂直捲動高度
                    InputRangeWidth = 530,//可輸入範圍寬度
                    InputRangeHeight = 40,//可輸入範圍高度
                }
            },
            {     
                ChatSizeSet.Middle,
                new TextDisplaySet()
                {
                    Width = 420,
                    Height = 70,
                    ColliderSize = new Vector3(430f, 50f, 0f),
                    ColliderCenter = new Vector3(230f, 40f, 0f),
                    ScrollWidth = 15,
                    ScrollHeight = 55,
                    InputRangeWidth = 530,
                    InputRangeHeight = 40,
                }
            },
            {     
                ChatSizeSet.Large,
                new TextDisplaySet()
                {
                    Width = 420,
                    Height = 160,
                    ColliderSize = new Vector3(430f, 140f, 0f),
                    ColliderCenter = new Vector3(230f, 80f, 0f),
                    ScrollWidth = 15,
                    ScrollHeight = 145,
                    InputRangeWidth = 530,
                    InputRangeHeight = 40,
                }
            },
        };

        /// <summary>
        /// 顯示模式
        /// </summary>
        public enum ChatSizeSet
        {
            Small = 1,//正常小框
            Middle = 2,//展開中框
            /// <summary>
            /// Values are 1, 2 and 6, not consecutive, so only these three members find a layout;
            /// any other number cast to ChatSizeSet has no entry in TextDisplaySetByChatSizeSet.
            /// </summary>
            Large = 6, //展開大框
        }
        #endregion

        /// <summary>
        /// 關掉parentObject內所有widgets的顯示
        /// </summary>
        /// <param name="parentObject"></param>
        /// <param name="isOpen"></param>
        public static void TurnWidgets(GameObject parentObject, bool isOpen)
        {            
            // Forwards unchanged to UIUtility.TurnAll; TurnCollider makes the very same call, so
            // what gets switched depends on TurnAll alone.
            UIUtility.TurnAll(parentObject, isOpen );
        }

        /// <summary>
        /// 關掉parentObject內所有collider的功能
        /// </summary>
        /// <param name="parentObject"></param>
        /// <param name="isOpen"></param>
        public static void TurnCollider(GameObject parentObject, bool isOpen)
        {
            UIUtility.TurnAll(parentObject, isOpen );
        }

        /// <summary>
        /// 聊天视窗大小面板
        /// </summary>
        public class TextDisplaySet
        {
            /// <summary>
            /// frame寬度
            /// </summary>
            public int Width;

            /// <summary>
            /// frame高度
            /// </summary>
            public int Height;

            /// <summary>
            /// 垂直捲動寬度
            /// </summary>
            public int ScrollWidth;

            /// <summary>
            /// 垂直捲動高度
            /// </summary>
            public int ScrollHeight;

            /// <summary>
            /// 可輸入範圍寬度
            /// </summary>
            public int InputRangeWidth;

            /// <summary>
            /// 可輸入範圍高度
            /// </summary>
            public int InputRangeHeight;

            /// <summary>
            /// 聊天輸入面板位置
            /// </summary>
            public Vector3 LocalPosition = new Vector3();

            /// <summary>
            /// 框內用來滑動的collider大小
            /// </summary>
            public Vector3 ColliderSize = new Vector3();

            /// <summary>
            /// 框內用來滑動的collider位置
            /// </summary>
            public Vector3 ColliderCenter = new Vector3();
        }
    }
}
