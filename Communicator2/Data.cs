/*
 * Small data types for commands and events. Command has a key and always reports itself enabled.
 * The EventArgs subclasses carry a job object ID or an XML node, and their parameterless
 * constructors leave that value null.
 */
using System;
using DradeRo;

namespace Communicator2
{
    internal class Command
    {
        public string Key;
        
        public bool IsEnabled {
			get {
				return true;
			}
		}
        
    }

    public class JobEventArgs : EventArgs
    {
        private AnyModalCds.ObjectId oid_;

        public JobEventArgs() {}
        
        public JobEventArgs(AnyModalCds.ObjectId oid)
        {
            oid_ = oid;
        }
        
        public AnyModalCds.ObjectId oid
        {
            get
            {
                return oid_;
            }
        }
    }
    
    public class ConceptEventArgs : EventArgs
    {
        /// <summary>
        /// Typed as object, so receivers cast it themselves.
        /// </summary>
        private object xmlNode_;

        public ConceptEventArgs() {}
        
        public ConceptEventArgs(object xmlNode)
        {
            xmlNode_ = xmlNode;
        }
        
        public object xmlNode
        {
            get
            {
                return xmlNode_;
            }
        }
    }

    public class JobLoadEventArgs : EventArgs
    {
        public JobLoadEventArgs() {}
    }
}
