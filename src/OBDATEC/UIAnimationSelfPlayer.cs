/*
 * Times out a prefab that carries this component: when the object starts, it waits DelatFinishTime
 * seconds, calls FinishCallBack and then hands the object to UIPrefabManager for destruction.
 */
using System;
using System.Collections;
using UnityEngine;

namespace OBDATEC
{
    public class UIAnimationSelfPlayer : MonoBehaviour
    {
        private static Action sc;
        public float DelatFinishTime = 2;
        /// <summary>
        /// Starts as an empty delegate so no callback has to be set; a null value is skipped.
        /// </summary>
        public Action FinishCallBack = () => { };

        void Start()
        {
            StartCoroutine(_doDelatFinish(DelatFinishTime));
        }

        private IEnumerator _doDelatFinish(float delatFinishTime)
        {
            yield return new WaitForSeconds(delatFinishTime);
            AnimeFinished();
        }

        private void AnimeFinished()
        {
            if (FinishCallBack != null)
            {
                FinishCallBack();
            }
            Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(gameObject);
        }

    }
}
