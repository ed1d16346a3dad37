/*
 * Holds one guild member's login state. The constructor fills it once, and
 * UIClassHelper.SetLoginStatus reads it to choose between online, raid and time-since-last-quit
 * display.
 */
namespace OBDATEC
{
    public class LoginParams
    {
        #region Field

        private int _onlineStatus;
        private int _mapSerial;
        /// <summary>
        /// A DateTime binary value, which SetLastLoginTime decodes with DateTime.FromBinary.
        /// </summary>
        private long _lastQuitTime;

        #endregion

        public LoginParams(int onlineStatus, int mapSerial, long lastQuitTime)
        {
            _onlineStatus = onlineStatus;
            _mapSerial = mapSerial;
            _lastQuitTime = lastQuitTime;
        }

        #region Property

        public int OnlineStatus
        {
            get { return _onlineStatus; }
        }

        public int MapSerial
        {
            get { return _mapSerial; }
        }

        public long LastQuitTime
        {
            get { return _lastQuitTime; }
        }

        #endregion
    }
}
