using System;
using AlnoZa.AppFxApi;

namespace AlnoZa.AppFx
{
    /// <summary>The sites the program downloads from: the property SupportedHosts of the program ("a;b").</summary>
    public class MediaHandlersManager
    {
        private const string SupportedHostsPN = "SupportedHosts";
        private readonly IPropMan propman;

        public MediaHandlersManager(IPropMan propman)
        {
            this.propman = propman;
        }

        /// <summary>The sites, for a message: "a, b".</summary>
        public string AllSupportedHosts
        {
            get
            {
                return string.Join(", ", (propman[SupportedHostsPN] ?? "").Split(Defs.ValueDelimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
