/*
 * Defines event data for received background answers and for call notifications, a pair of
 * protocol and server IDs that references a background message, and a comparer that sorts
 * communication resources.
 */
using System;
using System.Collections.Generic;


namespace BoardPrg4.Biz.Comm
{
    public class BackGroundMessageReceivedEventArgs : EventArgs
    {
        public MessageAnswer Answer
        {
            get;
            set;
        }
    }

    public class CallNotificationEventArgs : EventArgs
    {
        public CommResource Resource
        {
            get;
            set;
        }
    }

    public class BackGroundMessageReference
    {
        public Int64    protocolID;
        public Int64    serverID;

        public BackGroundMessageReference( Int64 protocolID, Int64 serverID )
        {
            this.protocolID = protocolID;
            this.serverID   = serverID;
        }
    }

    // Comparer between two resources
    public class CommResourceComparer : Comparer<CommResource>
    {
        /// <summary>
        /// Orders nulls first, then by resource type value, then, for serial ports only, by Options
        /// with the higher value first, and finally by name with string.Compare. For example, two
        /// serial ports with Options 8 and 7 put the one with 8 first, whatever their names.
        /// </summary>
        public override int Compare(CommResource x, CommResource y)
        {
            if ( x == null )
            {
                return y == null ? 0 : -1;
            }

            if ( y == null )
            {
                return 1;
            }

            if ( x.TypeOfRes < y.TypeOfRes )
            {
                return -1;
            }

            if ( x.TypeOfRes > y.TypeOfRes )
            {
                return 1;
            }

            // For serial ports compare options
            if ( x.TypeOfRes == ResourceType.SerialPort )
            {
                if ( x.Options > y.Options )
                {
                    return -1;
                }

                if ( x.Options < y.Options )
                {
                    return 1;
                }
            }

            return string.Compare( x.Name, y.Name );
        }
    }
}
