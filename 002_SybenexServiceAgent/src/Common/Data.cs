/*
 * Holds plain value types: a command message with numeric and text fields, and a length-tagged
 * byte buffer.
 */
using System;

namespace Sybenex.ServiceAgent.Common
{
    //Command
    public struct structMessage
    {
        public long lCommand;

        public long lSourceNum;

        public long lSpeed;

        public string strCommand;

        /// <summary>
        /// A default struct holds 0 in every number and a null strCommand; this sets -1 and an
        /// empty string instead.
        /// </summary>
        public void Initialize()
        {
            lCommand = 0;
            lSourceNum = -1;
            lSpeed = -1;
            strCommand = String.Empty;
        }
    }

    //Dumb mesg length
    public struct DumpMesg
    {
        public int Len;
        public byte[] Buff;

        public DumpMesg(short X)
        {
            Len = X;
            Buff = new byte[X];
        }
    }
}
