/*
 * An exception that carries only a message and no other data.
 */
using System;

namespace Antenas.Forms.Models
{
    public class NativeInAppBillingException : Exception
    {
        public NativeInAppBillingException(string message) : base(message)
        {
        }
    }
}
