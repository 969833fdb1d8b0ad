/*
 * Exception type carrying no message or data; its type alone signals the condition.
 */
using System;

namespace Obbetec.Exceptions
{
    public class EmptyHostName : System.Exception
    {
        public EmptyHostName()
        {
        }
    }
}
