/*
 * Runs data-driven NPC reactions. Start picks the NPCInteractionUnitData entry whose target model
 * id appears in this object's name, checks its scene, and creates a trigger sphere whose child
 * ChildColliderComponent calls TriggerAct. TriggerAct filters the entering object by activator id
 * or main player, IsShow applies start-count and show-count limits, and InteractionShow applies
 * each result set to an animator. The animator is found on a sibling whose name contains a mob
 * model id, and each one is cached by id.
 */
using System.Collections.Generic;
using OBDATEC.Common;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class NpcInteractionController : MonoBehaviour
    {
        /// <summary>
        /// Bit mask that selects only layer 9 (value 512).
        /// </summary>
        private const int _characterLayerMask = (1) << 9;
        NPCInteractionUnitData _currentData;

        /// <summary>
        /// Matching trigger events counted since the last show; reset to 0 whenever a show fires.
        /// </summary>
        int _trigerTime = 0;
        /// <summary>
        /// Number of shows so far, compared with TrigerTimeCount.
        /// </summary>
        int _showCount = 0;

        /// <summary>
        /// Cache of animator controllers keyed by ResultSet ParaA, filled by GetNpcAnimator.
        /// </summary>
        Dictionary<int, MecanimeController> _mecanimeControllerDic = new Dictionary<int, MecanimeController>();

        public NPCInteractionUnitData UnitData
        {
            get { return _currentData; }
        }

        public virtual void TriggerAct(Collider otherCollision)
        {
            GameObject player = otherCollision.gameObject;

            // Without a chosen data entry (Start found no match) every trigger is ignored.
            if (_currentData == null)
            {
                return;
            }
            // A nonzero activator id restricts triggering to objects whose name contains that
            // mob's model id; otherwise only the main player counts.
            if (_currentData.TrigerActivaterID != 0)
            {
                // IsShow runs after the name test, so only matching objects advance its counters.
                if (player.name.Contains(MobMainData.Data[_currentData.TrigerActivaterID].ModelId.ToString()) && IsShow())
                {
                    InteractionShow();
                }
            }
            else if (player.GetComponent<MainPlayerInfoComponent>())
            {
                if (IsShow())
                {
                    InteractionShow();
                }
            }
        }

        // Use this for initialization
        void Start()
        {

            // The first entry that matches both NPC and scene is used and Start returns at once;
            // later entries are never examined.
            foreach (var item in BaseData<int, NPCInteractionUnitData>.Data)
            {
                if (IsRightNpc(item.Value.TrigerTargetID))
                {
                    // A nonzero scene id is compared with the current scene name parsed as an int,
                    // so that name must be numeric or int.Parse throws. Scene id 0 matches any
                    // scene.
                    if (item.Value.TrigerSceneID != 0 && item.Value.TrigerSceneID != int.Parse(Singleton<SceneManager>.Instance.CurrentSceneName) )
                    {
                        this.enabled = false;
                        Debug.Log("[NpcInteractionController.Start] NpcInteractionController is Destroy");
                    }
                    else
                    {
                        // The entry's InitOnOff decides whether this component starts enabled.
                        this.enabled = item.Value.InitOnOff;
                        _currentData = item.Value;
                        ValueInit();
                        CreateSubCollider();
                        return;
                    }
                }
                else
                {
                    this.enabled = false;
                }
            }
            // Reached only when no entry matched in both NPC and scene, so the controller removes
            // itself.
            Destroy(gameObject.GetComponent<NpcInteractionController>());
        }

        void ValueInit()
        {
            _trigerTime = 0;
            _showCount = 0;
        }

        void CreateSubCollider()
        {
            GameObject child = new GameObject();
            child.name = "SubCollider";
            SphereCollider collider = child.AddComponent<SphereCollider>();
            collider.transform.parent = this.transform;
            collider.transform.position = this.transform.position;
            collider.transform.rotation = this.transform.rotation;
            collider.radius = _currentData.TrigerActivateRange;
            collider.isTrigger = true;
            child.AddComponent<ChildColliderComponent>();
        }

        /// <summary>
        /// Counts one matching trigger and returns true on every TrigerStartCount-th one, until
        /// TrigerTimeCount shows have happened (0 means no limit). With start count 3 and time
        /// count 2, triggers 3 and 6 return true. After that, _showCount is 2 and nothing fires
        /// again, while _trigerTime keeps growing.
        /// </summary>
        bool IsShow()
        {
            _trigerTime++;
            if (_trigerTime >= _currentData.TrigerStartCount)
            {
                if (_showCount < _currentData.TrigerTimeCount || _currentData.TrigerTimeCount == 0)
                {
                    _showCount++;
                    _trigerTime = 0;
                    return true;
                }
            }
            return false;
        }

        void InteractionShow()
        {
            // Result sets are applied in list order, each with its own parameter name and animator
            // lookup.
            for (int i = 0; i < _currentData.ResultSet.Count; i++)
            {
                ResultSetShow(_currentData.ResultSet[i]);
            }
        }

        void ResultSetShow(NPCInteractionUnitData.InteractionResultSet set)
        {
            // The name is built before the switch, so a random suffix is drawn once per set, even
            // for unhandled result types.
            string parameterName = AnimatorParameterName(set);
            switch (set.Result)
            {
                case NPCInteractionUnitData.InteractionResultType.SetAnimator:
                    if (set.ParaD == NPCInteractionUnitData.InteractionParaDType.True)
                    {
                        MecanimeController animator = GetNpcAnimator(set);
                        if (animator != null)
                        {
                            animator.SetParameter(parameterName, true, 0);
                            Debug.Log(string.Format("[NpcInteractionController.ResultSetShow] _animator.SetBool({0}, true)", parameterName));
                        }
                        else
                        {
                            Debug.LogError("[NpcInteractionController.ResultSetShow] animator is null");
                        }
                    }
                    else if (set.ParaD == NPCInteractionUnitData.InteractionParaDType.False)
                    {
                        MecanimeController animator = GetNpcAnimator(set);
                        if (animator != null)
                        {
                            animator.SetParameter(parameterName, false, 0);
                            Debug.Log(string.Format("[NpcInteractionController.ResultSetShow] _animator.SetBool({0}, false)", parameterName));
                        }
                        else
                        {
                            Debug.LogError("[NpcInteractionController.ResultSetShow] animator is null");
                        }
                    }
                    else if (set.ParaD == NPCInteractionUnitData.InteractionParaDType.SetOppositeValue)
                    {
                        MecanimeController animator = GetNpcAnimator(set);
                        if (animator != null)
                        {
                            // Reads the current bool and writes its opposite, so repeated shows
                            // flip the parameter back and forth.
                            animator.SetParameter(parameterName, !animator.GetBool(parameterName), 0);
                            Debug.Log(string.Format("[NpcInteractionController.ResultSetShow] _animator.SetBool({0}, !_animator.GetBool(parameterName))", parameterName));
                        }
                        else
                        {
                            Debug.LogError("[NpcInteractionController.ResultSetShow] animator is null");
                        }
                    }
                    break;
                case NPCInteractionUnitData.InteractionResultType.Triger:
                    {
                        MecanimeController animator = GetNpcAnimator(set);
                        if (animator != null)
                        {
                            animator.SetParameter(parameterName, 0);
                            Debug.Log(string.Format("[NpcInteractionController.ResultSetShow] _animator.SetTrigger({0})", parameterName));
                        }
                        else
                        {
                            Debug.LogError("[NpcInteractionController.ResultSetShow] animator is null");
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        string AnimatorParameterName(NPCInteractionUnitData.InteractionResultSet set)
        {
            // ParaC 0 gives ParaB plus "0"; otherwise a suffix is drawn from 1 to ParaC inclusive,
            // for example "Act" with ParaC 2 gives Act1 or Act2.
            if (set.ParaC == 0)
            {
                return string.Format(set.ParaB + "0");
            }
            int lastnumber = Random.Range(1, set.ParaC + 1);

            return string.Format(set.ParaB + lastnumber);
        }

        MecanimeController GetNpcAnimator(NPCInteractionUnitData.InteractionResultSet set)
        {
            // A cached entry is returned as is, including a null stored when the found child had
            // no MecanimeController.
            if (_mecanimeControllerDic.ContainsKey(set.ParaA))
            {
                return _mecanimeControllerDic[set.ParaA];
            }
            Transform child = FindByPartName(set.ParaA);
            if (child != null)
            {
                // Only a found child is cached; when no child matches, nothing is stored and the
                // search runs again on the next call.
                _mecanimeControllerDic.Add(set.ParaA, child.GetComponent<MecanimeController>());
                return _mecanimeControllerDic[set.ParaA];
            }
            return null;
        }

        Transform FindByPartName(int id)
        {
            // Searches the children of this NPC's parent, this NPC included, and returns the first
            // in child order whose name contains the model id. The match is on a substring, so
            // model id 12 also matches a name containing 120.
            Transform root = transform.parent;
            for (int i = 0; i < root.childCount; i++)
            {
                string name = MobMainData.Data[id].ModelId.ToString();
                if (name != string.Empty)
                {
                    if (root.GetChild(i).name.Contains(name))
                    {
                        return root.GetChild(i);
                    }
                }
            }
            return null;
        }

        bool IsRightNpc(int trigerTargetID)
        {
            // Same substring rule: this NPC matches any entry whose target model id appears
            // anywhere in its object name.
            string name = MobMainData.Data[trigerTargetID].ModelId.ToString();
            if (gameObject.name.Contains(name))
            {
                return true;
            }
            return false;
        }
    }
}
