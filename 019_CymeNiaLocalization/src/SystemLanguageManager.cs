/*
 * Captures the system language once, at construction, from the current thread's UI culture. It
 * must be created before the application language is applied, or it reads that culture instead.
 */
using System.Threading;
using CymeNia.Common.Annotations;

namespace CymeNia.Localization
{
    [UsedImplicitly]
    public class SystemLanguageManager : ISystemLanguageManager
    {
        public Language SystemLanguage { get; }

        public SystemLanguageManager()
        {
            SystemLanguage = LanguageToIetfTagConverter.GetLanguageByIetfTag(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
        }
    }
}
