/*
 * Holds a retry delay in milliseconds that starts at the minimum, doubles on each failure up to
 * the maximum, and returns to the minimum on success.
 */
using System;

namespace Communicator2
{
  class SleepTimer
  {
    private int minTime_;
    private int maxTime_;
    private int currentSleepTime_;

    public SleepTimer(int minTimeInMs, int maxTimeInMs)
    {
      // The minimum must be at least 1 and not above the maximum.
      if (minTimeInMs < 1 || minTimeInMs > maxTimeInMs) {
        throw new Exception("SleepTimer illegal params");
      }
      minTime_ = minTimeInMs;
      maxTime_ = maxTimeInMs;
      currentSleepTime_ = minTime_;
    }

    public void signalNextFailure ()
    {
      // Zero can only come from setTime, which takes any value unchecked.
      if (currentSleepTime_ == 0) {
        currentSleepTime_ = minTime_;
      }
      else {
        // With min 30000 and max 120000, failures give 60000, 120000, then stay at 120000.
        currentSleepTime_ = currentSleepTime_ * 2;
        if (currentSleepTime_ > maxTime_) {
          currentSleepTime_ = maxTime_;
        }
      }
    }

    public void signalSuccess ()
    {
      currentSleepTime_ = minTime_;
    }

    public void setTime(int t)
    {
      currentSleepTime_ = t;
    }

    public int getCurrentDuration ()
    {
      return currentSleepTime_;
    }
  }
}
