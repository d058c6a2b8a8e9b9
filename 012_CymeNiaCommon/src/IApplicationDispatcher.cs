using System;

namespace CymeNia.Common
{
    public interface IApplicationDispatcher
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);
    }
}
