/*
 * The data and error types of the licence check: a verified permit, the computed licence state,
 * a failure of the check or of the licence server, and the refusal of a feature that needs a
 * licence.
 */
using System;

namespace AISwitch
{
    /// <summary>A decoded permit that passed its signature, device and date checks.</summary>
    internal class Permit
    {
        public string KeyId;
        public string Plan;
        public string Device;
        public string Email;
        public DateTime Issued;
        public int Seats;
    }

    internal class LicenseInfo
    {
        public LicenseState State;
        public bool HasKey;
        public Permit Permit;
        /// <summary>Why a stored permit does not count; null when there is none.</summary>
        public string Problem;
        /// <summary>The server dropped this device, so the key may be activated again.</summary>
        public bool Released;
    }

    /// <summary>A local check failure, or a server error with its code and parsed body.</summary>
    internal class LicenseError : Exception
    {
        public readonly string Code;
        public readonly JObj Body;
        public LicenseError(string message) : base(message) { }
        public LicenseError(string message, string code, JObj body) : base(message) { Code = code; Body = body; }
    }

    internal class LicenseRequired : Exception
    {
        public readonly string Feature;
        public LicenseRequired(string feature)
            : base(L.T("Litsenziya kerak: Sozlamalar → Litsenziya yoki aiswitch license set <kalit>.")) { Feature = feature; }
    }
}
