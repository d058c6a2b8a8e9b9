/*
 * Declares one parameterless Complete call that returns nothing.
 */
namespace CymeNia.Common.Threading
{
    public interface IOperationDeferral
    {
        void Complete();
    }
}
