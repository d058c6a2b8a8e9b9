/*
 * Holds the process-wide IVirtualKeyboard instance; reading Current before it is assigned throws
 * InvalidOperationException instead of returning null.
 */
using System;

namespace CymeNia.Common.SystemUtilities
{
    public static class VirtualKeyboardContext
    {
        static IVirtualKeyboard _current;
        public static IVirtualKeyboard Current
        {
            get
            {
                if (_current == null)
                {
                    throw new InvalidOperationException(nameof(IVirtualKeyboard));
                }

                return _current;
            }
            set => _current = value;
        }
    }
}
