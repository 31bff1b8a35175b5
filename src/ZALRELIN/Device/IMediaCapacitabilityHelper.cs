using System;

namespace ZALRELIN.Device
{
    public static class IMediaCapacitabilityHelper
    {
        /// <summary>
        /// True when the extension (with or without its dot) is one of SupportFileExtensions
        /// (*.xxx); a manager that names none takes every extension.
        /// </summary>
        public static bool IsSupportFileExtension(this IMediaCapacitability capacitability, string extension)
        {
            string[] supported = capacitability.SupportFileExtensions;
            if (supported == null || supported.Length == 0)
                return true;
            string ext = (extension ?? string.Empty).TrimStart('.');
            foreach (string item in supported)
            {
                if (string.Equals((item ?? string.Empty).TrimStart('*', '.'), ext, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the manager refuses files of an extension it does not support.
        /// </summary>
        public static bool IsDenyNotSupported(this IMediaCapacitability capacitability)
        {
            return (capacitability.Capacitabilities & MediaCapacitability.DenyNotSupported) == MediaCapacitability.DenyNotSupported;
        }
    }
}
