/*
 * A process-wide holder for a measure manager: once a non-null value is stored, any further
 * assignment throws.
 */
using System;

namespace CymeNia.Common.Wpf
{
    public static class WpfMeasureManagerContext
    {
        private static IWpfMeasureManager _current;

        public static IWpfMeasureManager Current
        {
            get
            {
                return _current;
            }

            set
            {
                // A null assignment leaves the slot open for a later one.
                if (_current != null)
                {
                    throw new InvalidOperationException("WpfConverterContext is already initialized.");
                }
                _current = value;
            }
        }
    }
}
