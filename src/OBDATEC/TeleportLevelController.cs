/*
 * Teleport marker that saves its pose and a numeric Type to XML through a private TeleportData. It
 * can attach a fixed effect prefab as its model and forwards trigger entries to a caller-supplied
 * callback. Start makes sure a CapsuleCollider exists and, for Type 3, tints the model's renderer.
 * Read restores pose and Type but does not call ApplyModel, which must be called separately.
 */
namespace OBDATEC
{
    using System;
    using System.Xml;
    using Common;
    using UnityEngine;
    public class TeleportLevelController : BaseMapSettingsData
    {
        /// <summary>
        /// Base added to Type in ApplyModel to name the object; for example, Type 2 names it
        /// 10000002.
        /// </summary>
        public static int ID = 10000000;

        private static readonly string _defaultPath = "ResourcesAB/Effect/";
        private static readonly string _defaultName = "Ef_Light_MagicDoor1";

        public int NextID;
        /// <summary>
        /// Stored as an int and converted to and from TeleportData.TeleportType on Write and Read.
        /// </summary>
        public int Type;

        public Renderer Render;

        private TeleportData _data = new TeleportData();

        private CapsuleCollider _collider;

        public Action<Collider> OnTriggerEnterEvent
        {
            get;
            set;
        }

        public override XmlNode Write(XmlDocument xmlDoc)
        {
            this._data.Position = this.transform.position;
            this._data.FaceTo = this.transform.forward;
            // Enum.Parse maps the number's text to the member with that value; a number with no
            // defined member still parses, to an unnamed value.
            this._data.Type = (TeleportData.TeleportType)Enum.Parse(typeof(TeleportData.TeleportType), this.Type.ToString());

            return this._data.Write(xmlDoc);
        }
        
        public override void Read(XmlNode node)
        {
            this._data.Read(node);
            this.transform.position = this._data.Position;
            this.transform.LookAt(this._data.Position + this._data.FaceTo);
            this.Type = (int)this._data.Type;
        }


        public void ApplyModel()
        {
            // Seal-type teleports keep their children and get no model.
            if (this.Type != (int)TeleportData.TeleportType.Seal)
            {
                if (this.transform.childCount > 0)
                {
                    Transform child = this.transform.GetChild(0);
                    child.parent = null;
                    GameObject.DestroyImmediate(child.gameObject);
                }


                int ID = TeleportLevelController.ID + this.Type;
                Debug.Log("[TeleportController.ApplyModel]" + _defaultPath + _defaultName);
                GameObject originalObject = null;

                // The same effect asset is used for every non-Seal type.
                originalObject = Zenlebex.Framework.Singleton<ResourceManager>.Instance.GetAsset(_defaultPath + _defaultName) as GameObject;

                GameObject newObject = UnityEngine.Object.Instantiate(originalObject) as GameObject;
                newObject.transform.parent = this.transform;
                newObject.transform.localPosition = Vector3.zero;

                this.gameObject.name = ID.ToString();
            }
        }

        private void Start()
        {
            this._collider = this.GetComponent<CapsuleCollider>();
            if (this._collider == null)
            {
                this._collider = this.gameObject.AddComponent<CapsuleCollider>();
            }
    
            // For Type 3 with no assigned renderer, the renderer is taken from the model's first
            // grandchild.
            if (this.Type == 3)
            {
                if (this.Render == null
                    && this.gameObject.transform.GetChild(0) != null
                    && this.gameObject.transform.GetChild(0).GetChild(0) != null)
                {
                    this.Render = this.gameObject.transform.GetChild(0).GetChild(0).renderer;
                }

                if (this.Render != null && this.Render.material != null)
                {
                    // Sets _ColorPass2 to yellow (1, 1, 0) on the renderer's own material
                    // instance.
                    this.Render.material.SetColor("_ColorPass2", new Color(1, 1, 0));
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Forwards each trigger entry to the registered callback; with none registered, the
            // entry is dropped.
            if (this.OnTriggerEnterEvent != null)
            {
                this.OnTriggerEnterEvent.Invoke(other);
            }
        }
    }
}
