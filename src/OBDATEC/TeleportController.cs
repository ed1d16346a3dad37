/*
 * Teleport point placed in map settings: it saves its position, facing and type to XML through a
 * TeleportData record and restores them on read. ApplyModel swaps in an asynchronously loaded door
 * effect, holding an empty placeholder child until the load callback arrives. The callback then
 * reruns Start, which for type 3 recolors a renderer inside the loaded effect. Trigger contacts
 * are forwarded to whatever handler is assigned to OnTriggerEnterEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using Zenlebex.Framework;
using OBDATEC.Common;

namespace OBDATEC
{
    public class TeleportController : BaseMapSettingsData
    {
        /// <summary>
        /// Base that ApplyModel adds to Type to build the object's name, so Type 3 gives the name
        /// "10000003".
        /// </summary>
        public static int ID = 10000000;

        public int NextID;

        public int Type;

        public Action<Collider> OnTriggerEnterEvent { get; set; }

        public Renderer Render;

        #region write

        private TeleportData _data = new TeleportData();
        private static readonly string DefaultPath = "ResourcesAB/Effect/";
        private static readonly string DefaultName = "Ef_Light_MagicDoor1";

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            _data.Position = transform.position;
            _data.FaceTo = transform.forward;
            // Enum.Parse receives the integer's decimal string, so it maps Type to the member with
            // that numeric value; a number that no member names still parses, giving an undefined
            // enum value.
            _data.Type = (TeleportData.TeleportType) Enum.Parse(typeof (TeleportData.TeleportType), Type.ToString());
            return _data.Write(xmlDoc);
        }

        public override void Read(XmlNode node)
        {
            _data.Read(node);
            transform.position = _data.Position;
            // Looking at the position plus the stored direction turns the transform so that its
            // forward axis matches FaceTo again.
            transform.LookAt(_data.Position + _data.FaceTo);
            Type = (int) _data.Type;
        }

        #endregion

        private CapsuleCollider _collider;

        private GameObject _dummyObj;
        /// <summary>
        /// _isdummy stays true until the load callback runs, and _isstart lets the type-3 setup in
        /// Start happen once, because Start is invoked both by Unity and by the callback.
        /// </summary>
        private bool _isdummy = true;
        private bool _isstart = false;

        public void ApplyModel()
        {
            if (Type != 0)
            {
                // Only one existing child, the first, is detached and destroyed before a new
                // effect is requested.
                if (transform.childCount > 0)
                {
                    Transform child = transform.GetChild(0);
                    child.parent = null;
                    DestroyImmediate(child.gameObject);
                }
                int id = ID + Type;
                gameObject.name = id.ToString();

                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, _applyModelCallback, DefaultPath + DefaultName, true));
                // The placeholder sits at the teleport's origin while the load is pending; the
                // callback destroys it once the prefab arrives.
                _dummyObj = new GameObject("DummyTeleportController");
                _dummyObj.transform.parent = transform;
                _dummyObj.transform.localPosition = Vector3.zero;
            }
        }

        void Start()
        {

            _collider = GetComponent<CapsuleCollider>();
            if (_collider == null)
                _collider = gameObject.AddComponent<CapsuleCollider>();

            // If Unity calls Start before the load callback has run, only the collider is ensured
            // here; the recolor waits for the callback's own call to Start.
            if (!_isdummy && !_isstart)
            {
                _isstart = true;

                if (Type == 3)
                {
                    if (Render == null)
                    {
                        Transform tran = this.gameObject.transform;
                        if (tran != null)
                        {
                            // Expects the renderer on the first grandchild, which is the first
                            // child of the loaded effect once the callback has parented it under
                            // this object.
                            tran = tran.GetChild(0);
                            if (tran != null)
                            {
                                tran = tran.GetChild(0);
                                if (tran != null)
                                {
                                    Render = tran.renderer;
                                }
                                else
                                {
                                    Debug.LogError("[TeleportController.Start] gameObject.transform.GetChild(0).GetChild(0) is null");
                                }
                            }
                            else
                            {
                                Debug.LogError("[TeleportController.Start] gameObject.transform.GetChild(0) is null");
                            }
                        }
                        else
                        {
                            Debug.LogError("[TeleportController.Start] gameObject.transform is null");
                        }
                    }

                    if (Render != null)
                    {
                        if (Render.material != null)
                        {
                            // Reading Render.material gives this renderer its own material
                            // instance, so the yellow pass color does not change other objects
                            // that share the asset.
                            Render.material.SetColor("_ColorPass2", new Color(1, 1, 0));
                        }
                        else
                        {
                            Debug.LogError("[TeleportController.Start] Render.material is null");
                        }
                    }
                    else
                    {
                        Debug.LogError("[TeleportController.Start] Render is null");
                    }
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (OnTriggerEnterEvent != null)
            {
                OnTriggerEnterEvent(other);
            }
        }

        private void _applyModelCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                if (_dummyObj != null)
                {
                    DestroyImmediate(_dummyObj);
                }
                downloadedGameObject.transform.parent = transform;
                downloadedGameObject.transform.localPosition = Vector3.zero;
                downloadedGameObject.AddComponent<OBDATEC.PromptTeleport>();
            }
            else
            {
                Debug.LogError("[TeleportController._applyModelCallback] Load " + DefaultPath + DefaultName + " fail.");
            }

            // The flag is cleared even when the load failed, so Start still runs its type-3
            // lookup; in that case the placeholder is still the first child.
            _isdummy = false;
            Start();
        }
    }
}
