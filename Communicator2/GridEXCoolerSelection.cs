using System;
using System.Windows.Forms;

namespace Communicator2
{
	/// <summary>
	/// This class implements
	/// "... while in review, the input focus is still in the grid, and you want to be able
	/// to move to particular item by typing keyboard characters (equivalent to clicking on
	/// "goto" button after typing in a substring) ..."
	/// </summary>
	public class GridEXCoolerSelection
	{
	  private DataGridView grid_;
	  private int initialSortedColumnX_;

	  private DateTime timeAtLastLetterKeyPress=DateTime.Now;
	  private string typedText="";

	  private bool startSearching_=false;


	  private Timer timer_=new Timer();

	  /// <summary>
	  /// Constructor
	  /// </summary>
	  public GridEXCoolerSelection(DataGridView grid, int initialSortedColumnX)
	  {
	    grid_=grid;
	    initialSortedColumnX_=initialSortedColumnX;
	    // Typed characters are collected here, but the grid is only searched on the next timer
	    // tick.
	    grid_.KeyPress  += new KeyPressEventHandler(grid__KeyPress);
	    timer_.Tick+=new EventHandler(timer__Tick);
	    timer_.Interval=100;
	    timer_.Start();
     }



    private void grid__KeyPress(object sender, KeyPressEventArgs e)
    {
      char key=e.KeyChar;
      // Folds upper case to lower so the typed text is stored in one case.
      if('A'<=key && key <='Z')
        key=(char)(key-'A'+'a');
      // Accepts letters plus the range from space to '@', which covers digits and common
      // punctuation.
      if(('a'<=key && key<='z')
           ||
     (' '<=key && key<='@') // digit = 0x30 - 0x39
        )
      {
         // reset search pattern after one second
         DateTime timeNow=DateTime.Now;
         TimeSpan oneSecond=new TimeSpan(0, 0, 0, 1, 0);
         // A pause of one second or more starts a new search text instead of extending the old
         // one.
         if(timeNow-timeAtLastLetterKeyPress< oneSecond)
           typedText=typedText+key;
         else
           typedText=""+key;

         timeAtLastLetterKeyPress=timeNow;
         startSearching_=true;
         // Marks the key as handled so the grid does not run its own handling of the character.
         e.Handled=true;
      }
    } //end of function grid__KeyPress


    private void timer__Tick(object sender, EventArgs e)
    {
      try
      {
        if(startSearching_)
        {

          // Searches the column the grid is sorted by, or the column given at construction when no
          // sort is set.
          int sortedColumnX=grid_.SortedColumn==null ?  initialSortedColumnX_ : grid_.SortedColumn.Index;

          // find the row with longest-common-prefix with typed text
          int bestMatchLength=0;
          DataGridViewRow bestMatchRow=null;
          foreach(DataGridViewRow r in grid_.Rows)
          {
            // A cell that holds no string is skipped like an empty one.
            string s=r.Cells[sortedColumnX].Value as string;
            if(s==null)
              continue;
            int matchLength=countPrefixMatchLength(s, typedText);
            // Strictly greater, so among rows with equal match length the first one in grid order
            // wins; with no matching first character nothing is selected.
            if(matchLength>bestMatchLength)
            {
              bestMatchLength=matchLength;
              bestMatchRow=r;
            }
          }

     if(bestMatchRow!=null)
     {
              bestMatchRow.Selected=true;
       grid_.CurrentCell=bestMatchRow.Cells[0];
      grid_.FirstDisplayedScrollingRowIndex=bestMatchRow.Index;
          }

          // Cleared after a search so each batch of key presses is searched only once.
          startSearching_=false;
        }
      }
      catch(Exception)
      {
        // mustn't let anything show up in the timer event handling thread
      }
    }

    /// <summary>
    /// return length of common prefix of given strings (case-insensitive-ly)
    /// </summary>
    static private int countPrefixMatchLength(string text, string prefix)
    {
      // Compares only up to the shorter length; an empty prefix gives 0, and "Smith" against "smx"
      // gives 2.
      int len=Math.Min(text.Length, prefix.Length);
      for(int i=0; i!=len; ++i)
      {
        if(toLower(text[i])!=toLower(prefix[i]))
          return i;
      }
      return len;
    }

    static private char toLower(char c)
    {
      if('A'<=c && c<='Z')
      {
        c=(char)(c-'A'+'a');
      }
      return c;
    }

	} // end of class GridEXCoolerSelection
} // end of namespace Communicator2
