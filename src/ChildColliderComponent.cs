/*
 * Passes trigger events from a child sphere collider to the NpcInteractionController on its parent
 * object. An InteractionShowComponent gets every enter event. Other controllers get enter events
 * only when their data's trigger method is InRange, and exit events only when it is OutRange.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

public class ChildColliderComponent : MonoBehaviour
{

    NpcInteractionController _interactionController;

    // Use this for initialization
    void Start()
    {
        // The collider child is created by the controller's CreateSubCollider and parented under
        // it, so the controller sits on the direct parent. GetComponent also finds the
        // InteractionShowComponent subclass.
        _interactionController = this.transform.parent.GetComponent<NpcInteractionController>();
    }

    void OnTriggerEnter(Collider otherCollision)
    {
        if (_interactionController is InteractionShowComponent)
        {
            _interactionController.TriggerAct(otherCollision);
        }
        else if (_interactionController.UnitData != null && _interactionController.UnitData.TrigerMethod == NPCInteractionUnitData.TrigerMethodType.InRange)
        {
            _interactionController.TriggerAct(otherCollision);
        }
    }

    void OnTriggerExit(Collider otherCollision)
    {
        if (_interactionController.UnitData != null && _interactionController.UnitData.TrigerMethod == NPCInteractionUnitData.TrigerMethodType.OutRange)
        {
            _interactionController.TriggerAct(otherCollision);
        }
    }
}
