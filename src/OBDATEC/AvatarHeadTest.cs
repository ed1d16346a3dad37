/*
 * A tool for placing a head-wear item on a character in the scene. The Execute context menu adds
 * an AvatarHeadWearLink to this object, creates the item on the character, and selects the first
 * object under the head accessory bone. Update then moves that object's local position by 0.01
 * units per key press.
 */
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class AvatarHeadTest : MonoBehaviour
    {
        public int ItemID;

        public int HairID;

        public int Gender;

        /// <summary>
        /// Public, so it can also be assigned by hand. SetPrefab replaces it only when the
        /// accessory bone has a child.
        /// </summary>
        public GameObject ItemPrefabObj;

        private GameObject _characterPrefabObj;
        private Transform _itemRoot;

        private bool _isprefabObjNull = true;

        /// <summary>
        /// Each key press moves the item 0.01 units along one local axis.
        /// </summary>
        private Vector3 _xaxisLeft = new Vector3(-0.01f, 0, 0);
        private Vector3 _xaxisRight = new Vector3(0.01f, 0, 0);
        private Vector3 _yaxisUp = new Vector3(0, 0.01f, 0);
        private Vector3 _yaxisDown = new Vector3(0, -0.01f, 0);
        private Vector3 _zaxisPageUp = new Vector3(0, 0, 0.01f);
        private Vector3 _zaxisPageDown = new Vector3(0, 0, -0.01f);

        [ContextMenu("Execute")]
        public void SetPrefab()
        {
            // Takes the parent of whichever SkinnedMeshRenderer FindObjectOfType returns. If the
            // scene holds several characters, which one is picked is not fixed.
            _characterPrefabObj = FindObjectOfType<SkinnedMeshRenderer>().gameObject.transform.parent.gameObject;

            _isprefabObjNull = (_characterPrefabObj == null) ? true : false;

            if (!_isprefabObjNull)
            {
                global::AvatarHeadWearLink headWearLink = gameObject.AddComponent<global::AvatarHeadWearLink>();

                headWearLink.Create(_characterPrefabObj, string.Empty, ItemID, HairID, Gender);

                // Follows a fixed bone path from Root down to the A_Accessories_1 node under
                // B_Head.
                _itemRoot = _characterPrefabObj.transform.FindChild("Root").FindChild("B_Hip").FindChild("B_Waist").FindChild("B_Chest").FindChild("B_Neck").FindChild("B_Head").FindChild("A_Accessories_1");

                if (_itemRoot.childCount > 0)
                {
                    ItemPrefabObj = _itemRoot.GetChild(0).gameObject;
                }
            }
        }

        /// <summary>
        /// GetKeyDown fires once per press. The else-if chain applies at most one move per frame,
        /// checking up, down, left, right, PageUp and PageDown in that order.
        /// </summary>
        void Update()
        {
            if (ItemPrefabObj != null)
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    ItemPrefabObj.transform.localPosition += _yaxisUp;
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    ItemPrefabObj.transform.localPosition += _yaxisDown;
                }
                else if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    ItemPrefabObj.transform.localPosition += _xaxisLeft;
                }
                else if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    ItemPrefabObj.transform.localPosition += _xaxisRight;
                }
                else if (Input.GetKeyDown(KeyCode.PageUp))
                {
                    ItemPrefabObj.transform.localPosition += _zaxisPageUp;
                }
                else if (Input.GetKeyDown(KeyCode.PageDown))
                {
                    ItemPrefabObj.transform.localPosition += _zaxisPageDown;
                }
            }
        }
    }
}
