/*
 * Carries one integer with an event; JobEdit passes audio segment indexes in it.
 */
using System;

using AnyModalCds;

namespace Communicator2 {
    public class EventArgsInt: EventArgs {
        public int val;
        public EventArgsInt(int value) { val = value; }
    }
}
