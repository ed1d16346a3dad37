/*
 * Preloads the first mission-start voice, face style 0, for the male and female player genders.
 * Per-gender flags let each gender be queued at most once until ReleaseResources clears them, so
 * repeated calls return 0 for a gender that has already started.
 */
namespace OBDATEC
{
    public class CharCreateVoicePreloader : AudioPreloaderBase
    {
        bool _maleLoading;
        bool _femaleLoading;

        public override int StartPreloading()
        {
            int loadingCount = 0;

            loadingCount += StartPreloading(OBDATEC.Common.PlayerGender.Male);
            loadingCount += StartPreloading(OBDATEC.Common.PlayerGender.Female);

            return loadingCount;
        }

        public int StartPreloading(OBDATEC.Common.PlayerGender gender)
        {
            if (IsAlreadyLoading(gender))
                return 0;

            BackgroundVoiceLoading(gender, 0);
            return 1;
        }

        /// <summary>
        /// This hides the base method rather than overriding it. A call through an
        /// AudioPreloaderBase reference, and the base OnDestroy, run only the base version and
        /// leave both flags set.
        /// </summary>
        public new void ReleaseResources()
        {
            base.ReleaseResources();

            _femaleLoading = false;
            _maleLoading = false;
        }

        private void BackgroundVoiceLoading(OBDATEC.Common.PlayerGender gender, int faceStyle)
        {
            string eventName = VoiceController.GetVoiceEventName(
                VoiceController.Voice.MissionStart,
                gender,
                faceStyle,
                1,
                0,
                1);

            BackgroundLoading(eventName);
        }

        /// <summary>
        /// This also sets the gender's flag as a side effect. Any gender other than Male or Female
        /// is reported as already loading, so it is never queued.
        /// </summary>
        private bool IsAlreadyLoading(OBDATEC.Common.PlayerGender gender)
        {
            if (gender == OBDATEC.Common.PlayerGender.Male)
            {
                if (_maleLoading)
                    return true;

                _maleLoading = true;
            }
            else if (gender == OBDATEC.Common.PlayerGender.Female)
            {
                if (_femaleLoading)
                    return true;

                _femaleLoading = true;
            }
            else
                return true;

            return false;
        }
    }
}
