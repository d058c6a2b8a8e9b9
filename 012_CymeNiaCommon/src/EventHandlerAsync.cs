using System;
using System.Threading.Tasks;

namespace CymeNia.Common
{
    public delegate Task EventHandlerAsync(object sender, EventArgs e);

    public delegate Task EventHandlerAsync<in T>(object sender, T e) where T : EventArgs;
}
