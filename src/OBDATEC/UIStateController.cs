using Zenlebex.WB;

namespace OBDATEC
{
    /// <summary>
    /// Wraps one of three UI controllers, chosen by _entryPoint, plus the controller that preceded
    /// it.
    /// </summary>
    public class UIStateController
    {
        /// <summary>
        /// The entry point.
        /// 
        /// This enum is for indication of the api you want to use
        /// It includes that operation of closr,forward and reverse in the different class
        /// </summary>
        private BillboardEntryPoint _entryPoint;
        /// <summary>
        /// The tween controller.
        /// </summary>
        private PlayTweenController _tweenController;

        private UIStateController _lastInstance;
        /// <summary>
        /// The group controller.
        /// </summary>
        private UIGroupManager _groupController;

        private UIAllTaskMenuController _allTaskMenuController;


        /// <summary>
        /// Initializes a new instance of the <see cref="UIStateController"/> class.
        /// </summary>
        /// <param name="entryPoint">Entry point.</param>
        /// <param name="controller">Controller.</param>
        /// <param name="manager">Manager.</param>
        /// <param name="menuController">Menu controller.</param>
        /// <param name="previos">Previos.</param>
        public UIStateController(BillboardEntryPoint entryPoint,PlayTweenController controller,UIGroupManager manager,UIAllTaskMenuController menuController,UIStateController previos)
        {
            _lastInstance = previos;
            _entryPoint = entryPoint;
            _tweenController = controller;
            _groupController = manager;
            _allTaskMenuController = menuController;
        }

        /// <summary>
        /// Play the specific operation according to bool variable
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        public void Play(bool value)
        {
            // true runs the reverse operation, false the forward one.
            if (value)
            {
                PlayReverse();
            }

            else
            {
                PlayForward();
            }
        }
        /// <summary>
        /// Close the specific UI
        /// </summary>
        public void Close()
        {
            // Entry points other than the three listed do nothing.
            switch (_entryPoint)
            {
                case BillboardEntryPoint.UIGroupManager:
                    _groupController.Close();
                    break;
                case BillboardEntryPoint.PlayTweenController:
                    _tweenController.Release();                     // it is load in first stage
                    break;
                case BillboardEntryPoint.AllTaskMenuController:
                    _allTaskMenuController.OnClose();
                    break;
            }


            // Closing releases the previous controller's references, not its UI.
            if (_lastInstance != null)
            {
                _lastInstance.Release();
            }
        }

        /// <summary>
        /// Keeps _entryPoint, so Close and Play must not run after Release, because the controller
        /// they switch on is then null.
        /// </summary>
        public void Release()
        {
            _tweenController = null;
            _lastInstance = null;
            _groupController = null;
            _allTaskMenuController = null;
        }

        private void PlayForward()
        {
            switch (_entryPoint)
            {
                case BillboardEntryPoint.UIGroupManager:
                    // Forward switches to the empty group, while reverse returns to ReturnGroup.
                    _groupController.Change(_groupController.EmptyGroup);
                    break;
                case BillboardEntryPoint.PlayTweenController:
                    _tweenController.PlayTweeners(false);
                    break;
                case BillboardEntryPoint.AllTaskMenuController:
                   _allTaskMenuController.OnCloseNotDisplayBattleUI();
                    break;
            }
        }

        private void PlayReverse()
        {
            switch (_entryPoint)
            {
                case BillboardEntryPoint.UIGroupManager:
                    _groupController.Change(_groupController.ReturnGroup);
                    break;
                case BillboardEntryPoint.PlayTweenController:
                    _tweenController.PlayTweeners(true);
                    break;
                case BillboardEntryPoint.AllTaskMenuController:
                    _allTaskMenuController.Open(null, UIAllTaskMenuController.OpenType.UIMissionElement);
                    break;
            }
        }
    }
}
