/*
 * Declares one call, ImpersonateAsCurrentUser, whose result is an IDisposable.
 */
using System;

namespace CymeNia.Common.SystemUtilities
{
    public interface IImpersonator
    {
        IDisposable ImpersonateAsCurrentUser();
    }
}
