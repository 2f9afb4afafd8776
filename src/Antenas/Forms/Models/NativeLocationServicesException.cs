/*
 * Thrown by LocationService.CheckPrerequisites, with user-facing text, when location is off or
 * absent.
 */
using System;

namespace Antenas.Forms.Models
{
    public class NativeLocationServicesException : Exception
    {
        public NativeLocationServicesException(string message) : base(message)
        {
        }
    }
}
