/*
 * Saves a snapshot of an editor control to an encrypted file every 10 seconds while started. start
 * stores the control and the file name, starts the timer and saves once right away. stop halts the
 * timer.
 */
using System;
using System.Windows.Forms;
using AnyModalEditCtrl2Lib;

namespace Communicator2
{
    public class AutoSave
    {
        public AutoSave()
        {
            timer_.Tick += new System.EventHandler(this.timer__Tick);
            timer_.Interval = 10000; //10 seconds
        }
        
        public void start(ICdsEditorCtrl editCtrl, string fileName)
        {
            filename = fileName;
            cdsEditCtrl = editCtrl;
            didLogExceptionsAlready = false;
            timer_.Start();
            timer__Tick(null, null);
        }
        
        public void stop()
        {
            timer_.Stop();
        }

        public void saveSnapshot()
        {
            // FileMode.Create overwrites the previous snapshot each time. The FileStream passes
            // through Crypt.encrypt and is then wrapped as a ManagedIStream for the control.
            using (ManagedIStream stream = new ManagedIStream(Crypt.encrypt(new System.IO.FileStream(filename, System.IO.FileMode.Create))))
            {
                cdsEditCtrl.SaveSnapshotToStream(stream);
                stream.Close();
            }
        }
                
        private void timer__Tick(object sender, System.EventArgs e)
        {
            // A tick that arrives after stop does nothing.
            if (!timer_.Enabled)
                return;
            try
            {
                saveSnapshot();
            }
            catch (Exception exc)
            {
                // Only the first failure after each start logs the full exception; later failures
                // log a short line.
                if (!didLogExceptionsAlready)
                    Logging.writeLogLine("SaveSnapshot failed: " + exc.ToString());
                else
                    Logging.writeLogLine("SaveSnapshot failed again.");
                didLogExceptionsAlready = true;
            }
        }
    
        private System.Windows.Forms.Timer timer_ = new System.Windows.Forms.Timer();

        private ICdsEditorCtrl cdsEditCtrl;
        private string filename;
        private bool didLogExceptionsAlready; // don't flood log file
    }
}
