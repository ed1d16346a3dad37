/*
 * Acts as a tutorial destination marker: it is placed at a local offset, tints its child model,
 * and calls OnEnterCallBack when the current main player's object enters its trigger.
 */
using UnityEngine;

public class MoveTarget : MonoBehaviour
{
    private string _modelName = "Ot_SelectCircle";
    private string _shaderColor = "_Color";

    public Color DisplayColor;

    private BoxCollider _collider;
    private Renderer _modelRender;

    public System.Action OnEnterCallBack = () => { };

    public void SetPosition(Vector3 targetOffset)
    {
        gameObject.GetComponent<Transform>().localPosition = targetOffset;
    }

    void Start()
    {
        _collider = GetComponent<BoxCollider>();

        if (_collider == null)
        {
            _collider = gameObject.AddComponent<BoxCollider>();
            // Only a collider added here is made a trigger; an existing BoxCollider keeps its own
            // isTrigger setting.
            _collider.isTrigger = true;
        }
        Transform modelTransform = gameObject.GetComponent<Transform>().FindChild(_modelName);

        if (modelTransform != null)
        {
            _modelRender = modelTransform.renderer;

            // Reading renderer.material gives this renderer its own material instance, so the
            // DisplayColor tint stays on this marker.
            _modelRender.material.SetColor(_shaderColor, DisplayColor);
        }
    }
    void OnTriggerEnter(Collider other)
    {
        OBDATEC.MainPlayerInfoComponent main = other.GetComponent<OBDATEC.MainPlayerInfoComponent>();

        if (main != null)
        {
            if (main.Info != null)
            {
                OBDATEC.ClientPlugin.PlayerInfo player = main.Info as OBDATEC.ClientPlugin.PlayerInfo;

                // The entering object counts only when its PlayerName equals that of
                // MainPlayerInfoComponent.Current, so other players' objects do not fire the
                // callback.
                if (((OBDATEC.ClientPlugin.PlayerInfo)(object)OBDATEC.MainPlayerInfoComponent.Current.Info).PlayerName == player.PlayerName)
                {
                    OnEnterCallBack();
                }
            }
        }
    }
}
