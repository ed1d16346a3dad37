/*
 * Coroutine helpers that delay a callback or wait for the frame rate to pass a minimum. FpsChecke
 * samples the rate over 0.5-second waits and stops once a sample beats minPass or a wall-clock
 * deadline of five times IntroCameraDelayTime passes; CheckCurrentFPS runs it with a limit of 20
 * and then calls its callback.
 */
using UnityEngine;
using System.Collections;

namespace OBDATEC
{

    public class FpsChecker
    {
        public static float IntroCameraDelayTime = 1f;
        private static float _gapTime = 0.5f; 

        public static IEnumerator WaitTimeThenExecute(MonoBehaviour mono, float time, System.Action callback)
        {           
            WaitForSeconds waitForSecond = new WaitForSeconds(time);
            yield return waitForSecond;
          
            // A destroyed MonoBehaviour compares equal to null in Unity, so the callback is
            // dropped if mono went away during the wait.
            if (callback != null && mono != null)
            {
                callback();
            }           
        }

        public static IEnumerator CheckCurrentFPS(MonoBehaviour mono, float checkFps, System.Action callback)
        {
            yield return mono.StartCoroutine(FpsChecke(checkFps, 20));

            // Runs once FpsChecke has ended, including after a timeout disconnect.
            if (callback != null)
            {
                callback();
            }
        }

        public static IEnumerator FpsChecke(float minPass, int maxWaitingCount)
        {
            WaitForSeconds waitForGapTime = new WaitForSeconds(_gapTime);
            System.DateTime maxWaitTime = System.DateTime.Now.AddSeconds(IntroCameraDelayTime * 5);

            bool ispass = false;

            for (int i = 0; i <= maxWaitingCount; i++)
            {
                if (!ispass)
                {
                    float previousUpdateTime = Time.unscaledTime;
                    int previousUpdateFrames = Time.frameCount;

                    yield return waitForGapTime;

                    float timeElapsed = Time.unscaledTime - previousUpdateTime;
                    int framesChanged = Time.frameCount - previousUpdateFrames;
                    // Frames counted over the unscaled duration of one wait: 30 frames in 0.5 s
                    // gives 60.
                    float newFps = framesChanged / timeElapsed;

                    if (newFps > minPass || System.DateTime.Now > maxWaitTime)
                    {
                        ispass = true;
                    }

                    // Reaching the last index logs an error and disconnects, whatever that sample
                    // measured; with the defaults and a time scale of 1, the 5-second deadline
                    // usually passes first, after about ten samples.
                    if (i == maxWaitingCount)
                    {
                        Debug.LogError("[FpsChecker.FpsChecke] waitingFor FPS TimeOut. minPass: " + minPass);
                        LoginController.Instance.ManualDisconected();
                        yield break;
                    }
                    
                }                
                else
                {                    
                    break;
                }
            }
        }
    }
}
