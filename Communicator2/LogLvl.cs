/*
 * Defines two logging levels, Debug and Event, numbered 0 and 1.
 */
using System.Diagnostics;

namespace Communicator2
{
  public enum LogLvl {	Debug=0, Event=1};
  
}
