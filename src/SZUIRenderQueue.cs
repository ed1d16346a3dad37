/*
 * Keeps a renderer drawn just in front of or behind a UI widget by copying the widget's draw-call
 * render queue, plus or minus one, to the renderer's shared material every frame, in edit mode
 * too.
 */
using UnityEngine;


[ExecuteInEditMode]
class SZUIRenderQueue : MonoBehaviour
{

    public UIWidget Widget;
    public bool FrontOfWidget = false;

    
     void Update()
    {

        Renderer renderer = GetComponent<Renderer>();

        if (Widget == null)
            Widget = GetComponent<UIWidget>();

        if (Widget != null && Widget.drawCall != null && renderer != null)
        {

            int renderQueue = Widget.drawCall.renderQueue;

            if (FrontOfWidget)
            {
                renderQueue++;
            }
            else
            {
                renderQueue--;
            }     
            // E.g. queue 3000 becomes 3001 in front or 2999 behind; a result of zero or less is
            // not applied.
            if (renderQueue > 0)
                renderer.sharedMaterial.renderQueue = renderQueue; //works during runt-time as well       
        }
    }

}
