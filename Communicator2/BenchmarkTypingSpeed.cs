/*
 * Measures how fast simulated keystrokes reach a control by focusing it and sending a five-letter
 * word plus a space for about two seconds. It then reports words per minute.
 */
using System;
using System.Windows.Forms;

namespace Communicator2
{
  public class BenchmarkTypingSpeed
  {
    private Control ctrl_;
    
    public BenchmarkTypingSpeed(Control ctrl)
    {
      ctrl_ = ctrl;
    }

    public void run(){
      MessageBox.Show("press enter to start");
      ctrl_.Focus();
      int MILLIS_TO_WAIT=2000;
      DateTime startTime = DateTime.Now;
      int words=0;
      TimeSpan elapsedTime;
      DateTime endTime;
      // The do-while always sends at least one word, and the last send can end after the two
      // seconds, so the span may exceed 2000 ms.
      do{
        SendKeys.SendWait("ABCDE ");
        words++;
        elapsedTime = DateTime.Now - startTime;
      } while(elapsedTime.TotalMilliseconds<MILLIS_TO_WAIT);
      endTime = DateTime.Now;
      TimeSpan span = endTime - startTime;
      // Example: 100 words in 2000 ms gives 100*60000/2000 = 3000 words/min.
      MessageBox.Show("emitted " + words+" words in "+span.TotalMilliseconds+" milliseconds"+
        "\nThat's "+Math.Round((words*60000d)/span.TotalMilliseconds)+"words/min");
    }
  }
}
