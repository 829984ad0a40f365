/*
 * Holds one parsed update-channel record and the exception type raised for channel failures.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace AISwitch
{
    internal class ChannelData
    {
        public int Seq;
        public DateTime Issued;
        public DateTime Expires;
        public string LatestVersion;     // versiya
        public string LatestDate;        // sana
        public string LatestFile;
        public string LatestSha256;      // sha256
        public long LatestSize;
        public JObj Services;
        public JObj Notice;
        /// <summary>
        /// Starts as an empty list, so it is never null unless it is replaced.
        /// </summary>
        public List<string> Revoked = new List<string>();
    }

    internal class ChannelError : Exception { public ChannelError(string msg) : base(msg) { } }
}
