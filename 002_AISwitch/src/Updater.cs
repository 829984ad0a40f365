/*
 * Declares the error raised for update problems and the data describing one offered update:
 * version, date, relative file, SHA-256 and size.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace AISwitch
{
    class UpdateError : Exception { public UpdateError(string msg) : base(msg) { } }

    class UpdateOffer
    {
        public string Version;
        public string Date;
        public string File;   // nisbiy yo'l
        public string Sha256;
        public long Size;
    }
}
