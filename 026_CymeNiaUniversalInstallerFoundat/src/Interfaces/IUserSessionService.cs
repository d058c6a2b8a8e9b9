/*
 * Session restoration: a flag for whether restoring is possible, an asynchronous restore returning
 * a bool, and a SessionExpired event.
 */
using System;
using System.Threading.Tasks;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IUserSessionService
    {
        bool CanRestoreSession { get; }

        event EventHandler SessionExpired;

        Task<bool> RestoreSessionAsync();
    }
}
