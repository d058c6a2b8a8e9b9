/*
 * Holds a process-wide replaceable logger; until one is set, or after null is assigned, Current
 * returns a shared NLogLogger default.
 */
namespace CymeNia.Common.Logger
{
    public static class LoggerContext
    {
        private static readonly ILogger DefaultLogger = new NLogLogger();

        private static ILogger _current;

        public static ILogger Current
        {
            get => _current ?? (_current = DefaultLogger);
            set => _current = value;
        }
    }
}
