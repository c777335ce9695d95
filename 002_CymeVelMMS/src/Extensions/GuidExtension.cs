using System;

namespace CymeVel.MMS.Extensions
{
    /// <summary>
    /// Guid string helpers.
    /// </summary>
    public static class GuidExtension
    {
        /// <summary>
        /// returns guid in B format, like {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx} (32 digits)
        /// </summary>
        public static string ToStringB(this Guid guid)
            => guid.ToString("B");
    }
}
