using System;
using System.Collections;
using System.Windows.Forms;

namespace Communicator2
{
	/// <summary>
	/// A list box where letters typed within one second of each other build up a prefix. It selects
	/// the first item at or after that prefix, assuming Items is sorted without regard to case.
	/// </summary>
	public class ListBoxWithCoolerSelection : System.Windows.Forms.ListBox
	{
		public ListBoxWithCoolerSelection()
		{
		}
		
		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            // Uppercase letters are folded to lowercase by adding 0x20, e.g. 'A' (0x41) becomes
            // 'a' (0x61).
            if ('A' <= c && c <= 'Z')
                c = (char)(c+0x20);
            // Besides letters, space through '@' (digits and most punctuation) count as typed
            // text.
            if ('a' <= c && c <= 'z' || ' ' <= c && c <= '@')
            {
                DateTime timeNow = DateTime.Now;
                TimeSpan timeSpan1sec = new TimeSpan(0,0,1);
                if (timeNow - timeAtLastLetterKeyPress < timeSpan1sec)
                {
                    typedText += c;
                }
                else
                {
                    typedText = "" + c;
                }
                timeAtLastLetterKeyPress = timeNow;
                
                // BinarySearch returns ~insertionIndex when there is no match, and the insertion
                // point is the first item after the typed text. For example, a miss at insertion
                // point 3 returns -4, and ~ gives 3 again.
                int idx = ArrayList.Adapter(Items).BinarySearch(typedText, new CaseInsensitiveComparer());
                if (idx < 0)
                    idx = ~idx;
                if (0 <= idx && idx < Items.Count)
                {
                    SelectedIndex = idx;
                }
                // The key is always marked handled, even when nothing matched, so the default
                // ListBox letter search never runs.
                e.Handled = true;
            }
        }
        
        private DateTime timeAtLastLetterKeyPress = DateTime.Now;
        private String typedText = "";
	}
}
