/*
 * Plays a slowed-down camera shot when a boss dies, then hands the mob back to the caller.
 * SetupBossDeadCamera stores the mob and callback, hides and disables UI input, and starts
 * _runIntroCamera. That coroutine waits for any running intro camera, slows the game and registers
 * endBossDeadCamera as IntroCameraController's end delegate. endBossDeadCamera restores the UI and
 * the saved time scale and invokes the callback; OnDestroy restores the time scale if the shot is
 * still running.
 */
using Zenlebex.Framework;
using System;
using System.Collections;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

/// <summary>
/// 王死鏡頭切換 !!
/// </summary>
public class BossDeadCameraController : MonoBehaviour
{
    private MobInfo _info;

    private GameObject _mob;

    private Action<MobInfo> _contDestroyMob;

    private float _timeScaleTmp;

    /// <summary>
    /// True from when the time scale is saved until endBossDeadCamera runs; OnDestroy checks it to
    /// undo the slowdown.
    /// </summary>
    private bool onbossDeadCamera = false;
    
    /// <summary>
    /// 預設延遲時間
    /// </summary>
    public float IntroCameraDelayTime = 0.1f;

    /// <summary>
    /// 王死時遊戲降速
    /// </summary>
    public float BossDeadSlowRate = 0.1f;

    public void SetupBossDeadCamera(MobInfo info, GameObject mob, Action<MobInfo> contDestroyMob)
    {
        this._info = info;
        this._mob = mob;
        this._contDestroyMob = contDestroyMob;

        //UIEvent可以做滑鼠事件
        Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "BossDeadCameraController.SetupBossDeadCamera");
        ((BaseUIEventMeditaor)Singleton<UserInputManager>.Instance.UIEvent).IsActive = false;
        StartCoroutine(_runIntroCamera(() => {
            this.endBossDeadCamera();
        }));
    }

    private void OnDestroy()
    {
        if( this.onbossDeadCamera == true)
        {
            Time.timeScale = this._timeScaleTmp;
        }
    }

    private IEnumerator _runIntroCamera(Action endDelegate)
    {
        // 先記錄遊戲速度
        this._timeScaleTmp = Time.timeScale;
        this.onbossDeadCamera = true;

        // The time scale is not lowered yet, so this polling wait runs at the current game speed.
        while (IntroCameraController.Instance.IsActive)
        {
            //檢查是否入場動畫影片播放完成
            yield return new WaitForSeconds(this.IntroCameraDelayTime);
        }

        // Multiplies rather than assigns: a saved scale of 1 with the default rate 0.1 gives 0.1,
        // and the saved value is restored later, not this product.
        Time.timeScale *= this.BossDeadSlowRate;
        
        // 有可能超出入場動畫鏡頭，換場景就不見了
        if (IntroCameraController.Instance.IntroCameraDatasContainsKey(this._info.ModelID.ToString()))
        {
            IntroCameraController.Instance.SetUPBossIntroCamera(this._info);
            // The boss's world position and rotation become the camera offsets, so the shot is
            // placed where it died.
            IntroCameraController.Instance.CameraOffset = this._mob.transform.position;
            IntroCameraController.Instance.CameraRotationOffset = this._mob.transform.rotation;

            // 滅世場景不是練功場，因此當鏡頭出來時人物應該是全靜止
            if (BaseData<int, SceneMain>.Data.ContainsKey(AvatarHelper.Instance.SceneID) && BaseData<int, SceneMain>.Data[AvatarHelper.Instance.SceneID].ScenePreserveTime == 0 && MainPlayerInfoComponent.Current != null)
            {
                MainPlayerInfoComponent.Current.SetMovingState(OBDATEC.Protocol.EntityBase.MovingState.Idle);
                MainPlayerInfoComponent.Current.MovingStateActive = false;
            }
        }
        else
        {
            IntroCameraController.Instance.CameraData = null;
        }

        // 是為方便管理鏡頭擺設，預設攝影機下一個
        IntroCameraController.Instance.AddIntroEndDelegate(endDelegate, this.gameObject);
        IntroCameraController.Instance.IntroCameraPlay(true);
    }

    private void endBossDeadCamera()
    {
        //因為場景有大房子UIEvent可以做滑鼠事件
        ((BaseUIEventMeditaor)Singleton<UserInputManager>.Instance.UIEvent).IsActive = true;
        Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "BossDeadCameraController.endBossDeadCamera");

        // 把遊戲速度改回來
        Time.timeScale = this._timeScaleTmp;
        //遊戲降速解除特效
        onbossDeadCamera = false;

        // Runs last, after UI and time scale are restored, with the MobInfo given to
        // SetupBossDeadCamera.
        this._contDestroyMob.Invoke(this._info);
    }
}
