/*
 * Plays a random or fixed animator trigger on this NPC whenever the main player enters a sphere
 * around it. Start adds a child trigger sphere of radius ShowSets.Range and makes sure a
 * MecanimeController exists. ChildColliderComponent passes every enter event to TriggerAct, which
 * ignores objects without a MainPlayerInfoComponent and otherwise builds a parameter name from
 * ShowSets and sets it.
 */
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class InteractionShowComponent : NpcInteractionController
    {
        [System.Serializable]
        public class ShowSet
        {
            public string CurrentParameterName;
            public int CurrentParameterLastNumber;
            public ParameterType CurrentParameterType;
            public float Range;
        }

        public enum ParameterType
        {
            /// <summary>
            /// IsTriger is the only value, and the only case ResultSetShow acts on.
            /// </summary>
            IsTriger = 0,
        }


        public ShowSet ShowSets;

        MecanimeController _mecanimeController;

        public override void TriggerAct(Collider otherCollision)
        {
            GameObject player = otherCollision.gameObject;
            if (player.GetComponent<MainPlayerInfoComponent>())
            {
                ResultSetShow();
            }
        }

        // Use this for initialization
        void Start()
        {
            CreateSubCollider(ShowSets.Range);
            _mecanimeController = this.gameObject.GetComponent<MecanimeController>();

            if (_mecanimeController == null)
            {
                // Added if missing so ResultSetShow always has a controller to call.
                _mecanimeController = gameObject.AddComponent<MecanimeController>();
            }
        }

        void CreateSubCollider(float range)
        {
            GameObject child = new GameObject();
            child.name = "SubCollider";
            SphereCollider collider = child.AddComponent<SphereCollider>();
            // Parented after creation; the next two lines then place the sphere exactly on this
            // NPC.
            collider.transform.parent = this.transform;
            collider.transform.position = this.transform.position;
            collider.transform.rotation = this.transform.rotation;
            collider.radius = range;
            collider.isTrigger = true;
            // This child component routes the sphere's trigger events back to TriggerAct here.
            child.AddComponent<ChildColliderComponent>();
        }

        void ResultSetShow()
        {
            switch (ShowSets.CurrentParameterType)
            {
                case ParameterType.IsTriger:
                    string parameterName = ShowSets.CurrentParameterName;
                    // A suffix count of 0 always uses the name plus "0".
                    if (ShowSets.CurrentParameterLastNumber == 0)
                    {
                        parameterName += "0";
                    }
                    else
                    {
                        // Unity's integer Random.Range excludes its maximum, hence the +1. With
                        // prefix "Wave" and last number 3 this yields Wave1, Wave2 or Wave3.
                        parameterName += Random.Range(1, ShowSets.CurrentParameterLastNumber + 1);
                    }
                    _mecanimeController.SetParameter(parameterName, 0);
                    Debug.Log(string.Format("[NpcInteractionController.ResultSetShow] _animator.SetTrigger({0})", parameterName));

                    break;
                default:
                    break;
            }
        }
    }
}
