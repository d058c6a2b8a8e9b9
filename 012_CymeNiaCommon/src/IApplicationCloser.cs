using System;

namespace CymeNia.Common
{
    public interface IApplicationCloser
    {
        event EventHandler OnApplicationClosing;

        void Close(bool force = false);
    }
}
