/*
 * Handles a city teleport point. On start it adds a default light effect and a capsule collider if
 * the point lacks them. When the main player enters, it asks the server to create the instance
 * given by NextID. A player whose own entry in the current match is marked ready is blocked and
 * shown a message instead.
 */
using UnityEngine;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    public class CityTeleportPoint : MonoBehaviour
    {
        //目标点
        public int NextID;
        public int Type;
        private static readonly string DefaultPath = "ResourcesAB/Effect/";
        private static readonly string DefaultName = "Ef_Light_Deliver";
        public Renderer Render;//隔空传送点材质替换
        private bool _isReachTelePortOnce = false;//上一次触发过传送
        private CapsuleCollider _collider;
        void Start()
        {
            _isReachTelePortOnce = false;
            //如果发现场景里没有效果的话，就手动播放一个默认的
            if (transform.childCount == 0)
            {
                // Runs only when the point has no children; the prefab is loaded from Resources
                // and placed at the point's origin.
                GameObject prefab = Resources.Load(DefaultPath + DefaultName) as GameObject;
                GameObject go = Object.Instantiate(prefab) as GameObject;
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
            }

            //检查碰撞区域
            _collider = GetComponent<CapsuleCollider>();
            if (_collider == null)
            {
                _collider = gameObject.AddComponent<CapsuleCollider>();
            }

            if (this.Type == 3)
            {
                if (Render == null)
                {
                    // Type 3 without an assigned Render expects a child that has its own child to
                    // supply the renderer.
                    Render = transform.GetChild(0).GetChild(0).renderer;
                }
                Render.material.SetColor("_ColorPass2", new Color(1.0f, 1.0f, 0.0f));
            }
        }

        void OnTriggerEnter(Collider other)
        {
            MainPlayerInfoComponent player = other.GetComponent<MainPlayerInfoComponent>();
            if (player != null && player.Info != null)
            {
                PlayerInfo info = player.Info as PlayerInfo;
                if (info.CurMatchData != null)
                {
                    for (int i = 0; i < info.CurMatchData.MemberList.Count; i++)
                    {
                        if (info.CurMatchData.MemberList[i].IsReady &&
                             info.CurMatchData.MemberList[i].PlayerName == info.PlayerName)
                        {
                            // The message is shown once per component lifetime; later entries
                            // while ready return without it.
                            if(!_isReachTelePortOnce)
                            {
                                MessageManager.Instance.SendMessage(Common.SystemMessageType.QuestInReadyCannotTelePort);
                                _isReachTelePortOnce = true;
                            }
                            return;
                        }
                    }
                }

                //指示服务器去生成一个副本
                info.SendRPCCreateInstance(NextID);
            }
        }
    }

}
