/*
 * Raid entry button that shows the time left until the raid ends, the boss icon from the SceneMain
 * table, and the boss HP as text, a percentage and a fill bar. SetupAllInfo computes the end time,
 * picks the icon and resets the shared HP values in AvatarHelper. At most once per
 * RpcDelayInterval seconds it also asks the server for the boss HP. Update then redraws the time
 * and the HP every frame from that shared state.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

public class RaidMissionBtnController : MonoBehaviour
{
    public UILabel TimeLabel;
    public UISprite RaidIcon;
    public UISprite HpLeft;
    public UILabel HpLabel;
    public UILabel HpPercent;
    public int SceneMainID;
    
    public float RpcDelayInterval = 30.0f;
    
    /// <summary>
    /// Despite its name this holds the absolute end time, now plus the seconds left, so Update can
    /// count down without further calls.
    /// </summary>
    private System.DateTime timeLeftSec = System.DateTime.Now;
    /// <summary>
    /// Earliest moment the next HP request may be sent; starting at Now lets the first request go
    /// out.
    /// </summary>
    private System.DateTime lastRpcTime = System.DateTime.Now;//確定用，實際RPC發送時間

    /// <summary>
    /// Sets up the remaining time.
    /// </summary>
    public void SetupTitle(int sceneMainID)
    {
        int timeLeft = CalendarComponent.Instance.ActivityRunningLeftTime((int)CalendarType.Raid, sceneMainID);
        timeLeftSec = System.DateTime.Now.AddSeconds(timeLeft);
    }

    /// <summary>
    /// Sets up all info.
    /// </summary>
    public void SetupAllInfo(int sceneMainID)
    {
        int timeLeft = CalendarComponent.Instance.ActivityRunningLeftTime((int)CalendarType.Raid, sceneMainID);
        timeLeftSec = System.DateTime.Now.AddSeconds(timeLeft);

        if (!OBDATEC.Common.BaseData<int, OBDATEC.Common.SceneMain>.Data.ContainsKey(sceneMainID))
        {
            Debug.LogError("[RaidMissionBtnController.SetupAllInfo] Invalid sceneMainID in SceneMain. sceneMainID = " + sceneMainID);
        }
        else if (OBDATEC.Common.BaseData<int, OBDATEC.Common.SceneMain>.Data[sceneMainID].RaidBossIcon == "0")
        {
            Debug.LogWarning("[RaidMissionBtnController.SetupAllInfo] NoSet RaidBossIcon, use default");
            RaidIcon.spriteName = "60680005";
        }
        else
        {
            RaidIcon.spriteName = OBDATEC.Common.BaseData<int, OBDATEC.Common.SceneMain>.Data[sceneMainID].RaidBossIcon;
        }
        
        // These are zeroed before the throttle check, so a call inside the interval shows 0/0 and
        // sends no request; Update shows whatever later writes these fields.
        AvatarHelper.Instance.RaidBossHp = 0;
        AvatarHelper.Instance.RaidBossHpMax = 0;

        if(OBDATEC.MainPlayerInfoComponent.Current == null)
        {
            return;
        }

        if (System.DateTime.Now > lastRpcTime)
        {
            // With the default of 30 seconds, a request sent at t=0 blocks further requests until
            // after t=30.
            lastRpcTime = System.DateTime.Now.AddSeconds(RpcDelayInterval);

            PlayerInfo p = OBDATEC.MainPlayerInfoComponent.Current.Info as PlayerInfo;
            p.SendRPCGetRaidBossHp(sceneMainID);

        }

        
        setHpInfo(AvatarHelper.Instance.RaidBossHp, AvatarHelper.Instance.RaidBossHpMax);
    }

    public void OnClickRefresh()
    {
        if (System.DateTime.Now > lastRpcTime)
        {
            // Zero is treated as unset, so the refresh does nothing.
            if (SceneMainID != 0)
            {
                SetupAllInfo(SceneMainID);
            }
        }
    }

    #region MONO PUBLIC

    void Start()
    {
        if (checkPublicAvailability())
        {
            return;
        }
    }

    void Update()
    {
        // Once the end time passes, the label is no longer written and keeps its last text.
        if (timeLeftSec >= System.DateTime.Now)
        {
            var diff = timeLeftSec - System.DateTime.Now;
            string leftStr = string.Empty;

            // Only the largest unit is shown: 1 day 5 hours gives "1" with text 474, 3 hours 20
            // minutes gives "3" with text 475, and less than a minute gives "0" with text 476.
            if(diff.Days > 0)
            {
                leftStr = diff.Days.ToString() + Localization.Get("474");
            }
            else if(diff.Hours > 0)
            {
                leftStr = diff.Hours.ToString() + Localization.Get("475");
            }
            else
            {
                leftStr = diff.Minutes.ToString() + Localization.Get("476");
            }

            if (TimeLabel != null)
            {
                TimeLabel.text = leftStr;
            }
        }

        setHpInfo(AvatarHelper.Instance.RaidBossHp, AvatarHelper.Instance.RaidBossHpMax);
    }

    #endregion


    #region PRIVATE METHODS

    private bool checkPublicAvailability()
    {
        if (TimeLabel == null)
        {
            Debug.LogError("[RaidMissionBtnController.checkPublicAvailability] TimeLabel is null. gameObject.name: " + gameObject.name);
            // Destroy(this) removes only this component, and the checks stop at the first missing
            // reference.
            Destroy(this);
            return true;
        }
        if (RaidIcon == null)
        {
            Debug.LogError("[RaidMissionBtnController.checkPublicAvailability] RaidIcon is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }
        if (HpLeft == null)
        {
            Debug.LogError("[RaidMissionBtnController.checkPublicAvailability] HpLeft is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }
        if (HpLabel == null)
        {
            Debug.LogError("[RaidMissionBtnController.checkPublicAvailability] HpLabel is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }
        if (HpPercent == null)
        {
            Debug.LogError("[RaidMissionBtnController.checkPublicAvailability] HpPercent is null. gameObject.name: " + gameObject.name);
            Destroy(this);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the hp info.
    /// </summary>
    /// <param name="curr">Curr.</param>
    /// <param name="max">Max.</param>
    private void setHpInfo(int curr, int max)
    {
        // Guarded against a zero or negative max: 250 of 1000 gives 0.25, and a max of 0 gives an
        // empty bar.
        float currValue = max > 0 ? (float)curr / (float)max : 0.0f;

        if (HpLabel != null)
        {
            HpLabel.text = curr.ToString() + "/" + max.ToString();
        }

        // The product is computed as a long because curr times 100 exceeds the int range once curr
        // passes 21474836; for example, 30000000 gives 3000000000.
        if (HpPercent != null)
        {
            // Truncated, not rounded: 999/1000 shows "99%" (worked in whole numbers: the float
            // ratio times 100 falls short, 59/100 giving 58).
            HpPercent.text = (max > 0 ? (long)curr * 100 / max : 0).ToString() + "%";
        }

        HpLeft.fillAmount = currValue;

    }

    #endregion
}
