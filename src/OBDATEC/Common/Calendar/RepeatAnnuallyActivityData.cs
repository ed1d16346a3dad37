/*
 * Works out when a yearly recurring activity next runs, using its first start time, duration,
 * initiate time and terminate time. The constructor calls Reload, which sets the year offset
 * _yearPass from the current year. RescheduleNextExecution continues from the stored offset
 * instead. Both paths go through CalculateNextNearestYearPass. It asks TryGetNextNearestYearPass
 * for a suitable year, writes NextExecutionStartTime and NextExecutionEndTime, and sets Dead when
 * no year fits, when two occurrences would overlap, or when the occurrence runs past
 * TerminateTime.
 */
using System;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common.Calendar
{
  internal sealed class RepeatAnnuallyActivityData : ActivityData
  {
    /// <summary>
    /// Number of years added to FirstExecutionStartTime to reach the current occurrence. Each
    /// search starts here and only moves forward, so only Reload can move it back.
    /// </summary>
    private int _yearPass = 0;

    internal RepeatAnnuallyActivityData(RawActivityData data) : base(data)
    {
      Reload();
    }

    public override void RescheduleNextExecution()
    {
      DateTime now = DateTimeNow;

      if (now > TerminateTime)
      {
        string str = "[RepeatAnnuallyActivityData.RescheduleNextExecution], nowDay > LifePeriodEndTime. " +
                     "ActivityId = " + Id + " ActivitySubId = " + SubId;
        CommonLogger.Warn(str);
        Dead = true;
        return;
      }

      CalculateNextNearestYearPass();

      if (!Dead)
      {
        string str = "[RepeatAnnuallyActivityData.RescheduleNextExecution], "
                     + "ActivityId = " + Id + ", ActivitySubId = " + SubId + ", "
                     + "NextExecutionStartTime = " + NextExecutionStartTime + ", NextExecutionEndTime = " +
                     NextExecutionEndTime;
        CommonLogger.Debug(str);
      }
    }

    public override void Reload()
    {
      if (FirstExecutionStartTime < InitiateTime)
      {
        string str = "[RepeatAnnuallyActivityData.Reload], ActivityStartTime > ActivityActiveStartTime. " +
                     "ActivityId = " + Id + " ActivitySubId = " + SubId;
        CommonLogger.Warn(str);
      }

      DateTime now = DateTimeNow, activityNearestStartTime = FirstExecutionStartTime;
      // The search starts one year before the current year, so last year's occurrence is found if
      // its duration still runs past now. For example, a first start in 2019 and now in 2024 gives
      // 4, which is the 2023 occurrence.
      _yearPass = now.Year - activityNearestStartTime.Year - 1;
      if (_yearPass < 0)
      {
        _yearPass = 0;
      }

      CalculateNextNearestYearPass();

      if (!Dead)
      {
        string str = "[RepeatAnnuallyActivityData.Reload], "
                     + "ActivityId = " + Id + ", ActivitySubId = " + SubId + ", "
                     + "NextExecutionStartTime = " + NextExecutionStartTime + ", NextExecutionEndTime = " +
                     NextExecutionEndTime;
        CommonLogger.Debug(str);
      }
    }

    private void CalculateNextNearestYearPass()
    {
      DateTime activityStartTime = FirstExecutionStartTime;
      // A negative Duration counts as zero, so the end time is never before the start time.
      int offsetMinutes = Duration > 0 ? Duration : 0;
      int yearPass = TryGetNextNearestYearPass(0);
      if (!Dead)
      {
        _yearPass = yearPass;
        NextExecutionStartTime = activityStartTime.AddYears(_yearPass);
        NextExecutionEndTime = NextExecutionStartTime.AddMinutes(offsetMinutes);
        int yearPassNext = TryGetNextNearestYearPass(1);
        // Looks at the occurrence after this one. If it starts before this one ends, Duration is
        // longer than the gap between years, and the activity is ended.
        if (activityStartTime.AddYears(yearPassNext) < NextExecutionEndTime)
        {
          string str = "[RepeatAnnuallyActivityData.CalculateNextNearestYearPass], " +
                       "Next Activity will start before pre-activity end. " +
                       "ActivityId = " + Id + " ActivitySubId = " + SubId;
          CommonLogger.Warn(str);
          Dead = true;
        }

        if (NextExecutionStartTime >= TerminateTime || NextExecutionEndTime > TerminateTime)
        {
          Dead = true;
        }
      }
    }

    private int TryGetNextNearestYearPass(int offsetYear)
    {
      int yearPass = _yearPass + offsetYear;
      int tryCount = 0;
      int offsetMinutes = Duration > 0 ? Duration : 0;

      DateTime now = DateTimeNow;

      // Tries at most nine years. The Month and Day test rejects years where AddYears moved a 29
      // February start to 28 February. For example, a 2020-02-29 start skips 2021 to 2023 and
      // matches 2024.
      while (tryCount <= 8)
      {
        DateTime tryNextStartTime = FirstExecutionStartTime.AddYears(yearPass);
        DateTime tryNextEndTime = tryNextStartTime.AddMinutes(offsetMinutes);
        if ((tryNextEndTime > now || tryNextStartTime >= now) &&
            tryNextStartTime >= InitiateTime &&
            tryNextStartTime.Month == FirstExecutionStartTime.Month &&
            tryNextStartTime.Day == FirstExecutionStartTime.Day)
        {
          break;
        }

        yearPass += 1;
        tryCount += 1;
        continue;
      }

      // Reaching eight tries marks the activity Dead, whether or not the last try matched.
      if (!(tryCount < 8))
      {
        string str = "[RepeatAnnuallyActivityData.TryGetNextNearestYearPass], " +
                     "No activity can be found in next 8 years. " +
                     "ActivityId = " + Id + " ActivitySubId = " + SubId;
        CommonLogger.Warn(str);
        Dead = true;
      }

      return yearPass;
    }
  }
}
