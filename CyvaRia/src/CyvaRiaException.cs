/*
 * An exception type that carries only a message.
 */
using System;

namespace CyvaRia
{
    public class CyvaRiaException : Exception
    {
        public CyvaRiaException(string message) : base(message)
        {
        }
    }
}
