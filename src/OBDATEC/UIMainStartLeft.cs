/*
 * Avatar panel of the main start screen. After the opening tween it blocks input, waits 0.1
 * seconds and asks AvatarManager to render the current player into AvatarTexture, keeping the
 * returned instance. Dragging on the listener rotates that instance, and turning off destroys it
 * before the base class closes the panel.
 */
using UnityEngine;
using System.Collections;
using Zenlebex.Framework;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
	/// <summary>
	/// UI mode start left control.
	/// </summary>
	public class UIMainStartLeft : UIObject {
	
		public UITexture AvatarTexture = null;
        public UIEventListener EventListener = null;

        private GameObject _instance;
        private MecanimeController _mecanime;

        public void OnStatusClicked()
        {
            Manager.Change("PlayerInfoPage");
        }

		public override void OnTweenerForwardFinished ()
        {
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.AvatarWindowInstance, 50);

            StartCoroutine(Init());

			base.OnTweenerForwardFinished();
		}
        protected override void OnTurnOn()
        {
            EventListener.onDrag = OnInstanceDrag;

            base.OnTurnOn();
        }
        /// <summary>
        /// The instance is deactivated before Destroy, because Unity destroys objects only at the
        /// end of the frame; this removes it from view at once.
        /// </summary>
        protected override void OnTurnOff()
        {
            GameObject instance = _instance;

            if (instance)
            {
                instance.SetActive(false);
                Destroy(instance);
            }

            base.OnTurnOff();
        }

        /// <summary>
        /// Rotates about the vertical axis through the avatar's own position. For example, delta.x
        /// 10, deltaTime 0.02 and speed 100 turn it by -20 degrees.
        /// </summary>
        private void OnInstanceDrag(GameObject go, Vector2 delta)
        {
            if (!_instance)
                return;

            _instance.transform.RotateAround(_instance.transform.position,
                                            Vector3.up,
                                            (-1.0f) * delta.x * Time.deltaTime * AvatarManager.Instance.RotationSpeed);
        }

        private IEnumerator Init()
        {
            yield return new WaitForSeconds(0.1f);

            AvatarManager.Instance.SetNewWindowInstance(AvatarTexture, CurrentPlayer, (instance, mecanime) =>
            {
                _instance = instance;
                _mecanime = mecanime;
            });
        }
	}
}
