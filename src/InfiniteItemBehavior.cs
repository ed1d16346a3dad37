/*
 * Base for cells of an infinite list. SetComponent must supply the panel and populator before
 * Update runs, since Update reads both; subclasses override Init to bind their data.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;

public class InfiniteItemBehavior : MonoBehaviour
{
    public UIWidget DisplaySet;
    public UIPlayTween PlayTween;
    public TweenPosition Tweener;
    public int ItemNumber;
    public int ItemDataIndex;

    [SerializeField]
    private UISprite BackgroundSprite;

    protected UIPanel Panel;

    protected InfiniteListPopulator ListPopulator;
    /// <summary>
    /// Starts true and changes only on a transition, so the coroutine runs once per change to
    /// hidden.
    /// </summary>
    private bool isVisible = true;
    /// <summary>
    /// Visibility of the background sprite is checked only while the scroll view has momentum on
    /// its movement axis. On a change to hidden, the populator's ItemIsInvisible coroutine starts
    /// with this cell's ItemNumber.
    /// </summary>
    public virtual void Update()
    {
        float presentPanelSpeed = ListPopulator.DraggablePanel.movement ==
            UIScrollView.Movement.Vertical ?
            ListPopulator.DraggablePanel.currentMomentum.y :
            ListPopulator.DraggablePanel.currentMomentum.x;

        presentPanelSpeed = presentPanelSpeed >= 0 ? presentPanelSpeed : -presentPanelSpeed;

        if (presentPanelSpeed <= 0)
        {
            return;
        }


        bool currentIsVisible = Panel.IsVisible(BackgroundSprite);

        if (currentIsVisible != isVisible)
        {
            isVisible = currentIsVisible;

            if (!isVisible)
            {
                StartCoroutine(ListPopulator.ItemIsInvisible(ItemNumber));
            }
        }
    }

    public virtual void Start()
    {
        transform.localScale = new Vector3(1, 1, 1);
    }

    public virtual void Init(object data)
    {
    }

    public void SetComponent(UIPanel panel, InfiniteListPopulator populator)
    {
        Panel = panel;
        ListPopulator = populator;
    }

    public bool VerifyVisibility()
    {
        return Panel.IsVisible(BackgroundSprite);
    }

    public Vector2 GetBackgroundSize()
    {
        return (BackgroundSprite == null ? new Vector2() : BackgroundSprite.localSize);
    }
}
