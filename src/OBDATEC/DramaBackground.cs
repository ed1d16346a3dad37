/*
 * Full-screen image actor. SetComponent finds the child widget, builds its alpha tween and anchor,
 * and fills the base tween arrays with that tween. Init loads the named texture through
 * BackgroundLoader before the base sets depth. SetDepth puts the widget at depth 100 for the
 * Foreground actor type and at 0 for any other type. It also centres the widget with a UIAnchor,
 * which Clear destroys and SetDepth adds back when missing.
 */
using UnityEngine;

namespace OBDATEC
{
    public class DramaBackground : BaseDramaActor
    {
        public UIWidget Background;
        public UIAnchor BackgroundAnchor;

        #region Methods of [DramaActor]

        /// <summary>
        /// ContextMenu lets the wiring be run by hand from the Unity inspector.
        /// </summary>
        [ContextMenu("Execute")]
        public override void SetComponent()
        {
            // GetComponentInChildren also checks this object itself; the first widget found
            // becomes the background.
            UIWidget image = this.gameObject.GetComponentInChildren<UIWidget>();
            if(image == null)
            {
                Debug.LogError("[DramaBackground.Init] Can not find any image");
                return;
            }

            UIPlayTween tweenController = DramaHelper.GetTweenController(image.gameObject);
            TweenAlpha alphaTweener = DramaHelper.GetAlphaTweener(image.gameObject, 0, 1, DramaManager.Instance.FadeDuration);

            this.Background = image;
            // Reuses an existing anchor so running this more than once does not stack several
            // anchors.
            this.BackgroundAnchor = this.BackgroundAnchor == null ? this.gameObject.AddComponent<UIAnchor>() : this.BackgroundAnchor;
            this.AlphaTweeners = new TweenAlpha[] { alphaTweener };
            this.TweenControllers = new UIPlayTween[] { tweenController };
        }

        public override void Clear()
        {
            Destroy(BackgroundAnchor);
            BackgroundAnchor = null;
        }

        public override void Init(string textureName)
        {
            InitTexture(textureName);
            // The texture is set up before base.Init calls SetDepth, which needs Background to be
            // assigned.
            base.Init(string.Empty);
        }

        public override void Release()
        {
            UITexture uiTexureBackground = Background as UITexture;
            if (uiTexureBackground)
            {
                // Drops the texture reference on release so it is no longer held by the widget.
                uiTexureBackground.mainTexture = null;
            }
            base.Release();
        }

        #endregion

        #region Protected methods
        protected override void SetDepth()
        {
            var actorType = ActorType != DramaActorType.Foreground ? ActorDepthType.Background : ActorDepthType.Foreground;
            Background.depth = GetDramaActorDepth(actorType);
            // Clear destroys and nulls the anchor, so it is added again here when the actor is set
            // up anew.
            BackgroundAnchor = this.BackgroundAnchor == null ? this.gameObject.AddComponent<UIAnchor>() : this.BackgroundAnchor;
            BackgroundAnchor.side = UIAnchor.Side.Center;
            BackgroundAnchor.enabled = true;
        }

        #endregion

        #region Private methods

        void OnEnable()
        {
            // An anchor is re-enabled whenever the object is activated, so the image is positioned
            // again each time it appears.
            if (BackgroundAnchor != null)
                BackgroundAnchor.enabled = true;
        }

        void InitTexture(string textureName)
        {
            // An empty name or "0" means the script keeps whatever texture is already shown.
            if (string.IsNullOrEmpty(textureName) || textureName == "0")
            {
                return;
            }

            UITexture uiTextureBackground = GetComponentInChildren<UITexture>();
            if (uiTextureBackground)
            {
                // Skips the reload when the same texture is already shown.
                if (uiTextureBackground.mainTexture && uiTextureBackground.mainTexture.name == textureName)
                    return;

                BackgroundLoader loader = uiTextureBackground.GetComponent<BackgroundLoader>();
                if (loader)
                {
                    loader.SetTexture(textureName);
                    loader.LoadTexture();
                }

                BackgroundResizer resizer = uiTextureBackground.GetComponent<BackgroundResizer>();
                if (resizer)
                {
                    // The resizer is enabled after the load is requested, so it can fit the image
                    // to the screen.
                    resizer.enabled = true;
                }
            }
        }

        #endregion
    }
}
