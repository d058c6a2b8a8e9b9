/*
 * Reads and sets the program's active language through thread cultures. The getter maps the
 * current thread's UI culture tag to a Language. The setter turns a Language back into a tag and
 * applies it as both UI and formatting culture.
 */
using System.Globalization;
using System.Threading;
using CymeNia.Common.Annotations;

namespace CymeNia.Localization
{
    [UsedImplicitly]
    public class ApplicationLanguageManager : IApplicationLanguageManager
    {
        public Language CurrentApplicationLanguage
        {
            get
            {
                string ietfLanguageTag = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
                return LanguageToIetfTagConverter.GetLanguageByIetfTag(ietfLanguageTag);
            }
            set
            {
                string ietfLanguageTag = LanguageToIetfTagConverter.GetIetfLanguageTag(value);
                var cultureInfo = new CultureInfo(ietfLanguageTag);

                Thread.CurrentThread.CurrentUICulture = cultureInfo;
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                // Setting the process-wide defaults too means threads started later use the same
                // culture instead of the system one.
                CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
                CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            }
        }
    }
}
