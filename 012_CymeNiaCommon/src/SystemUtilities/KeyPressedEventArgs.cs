/*
 * Event data carrying the single character of a key press, fixed at construction.
 */
using System;

namespace CymeNia.Common.SystemUtilities
{
    public sealed class KeyPressedEventArgs : EventArgs
    {
        public char KeyChar { get; }

        public KeyPressedEventArgs(char keyChar)
        {
            KeyChar = keyChar;
        }
    }
}
