/*
 * Splits one long sleep into short slices so the caller can check conditions between them.
 */
using System;
using System.Threading;

namespace Communicator2
{
  class TimeSlicedSleeper
  {
    //-------------------------------------
    public TimeSlicedSleeper(int totalDuration)
    {
      remainingTime_ = totalDuration;
    }

    /// <summary>
    /// returns false when sleeping should stop
    /// </summary>
    public bool sleep (int sliceTime)
    {
      int amountToSleep = Math.Min(sliceTime, remainingTime_);
      remainingTime_ -= amountToSleep;
      Thread.Sleep(amountToSleep);

      // With a total of 2500 and slices of 1000, the calls sleep 1000, 1000 and 500 and return
      // true, true, false.
      return remainingTime_ > 0;
    }
    //-------------------------------------
    private int remainingTime_;
  }
}
