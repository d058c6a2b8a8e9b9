/*
 * Record of one crash: exception text, occurrence count and first occurrence time.
 */
using System;

namespace CymeNia.Common.ExceptionManagement
{
    public sealed class AppCrash
    {
        public string Exception { get; set; }

        public int OccurrenceCount { get; set; }

        public DateTime FirstOccurrenceDateTime { get; set; }
    }
}
