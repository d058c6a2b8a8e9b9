/*
 * Contract that turns an exception into a text description.
 */
namespace CymeNia.HockeyApp.DescriptionLoaders
{
    using System;


    public interface IHockeyAppExceptionDescriptionLoader
    {
        string GetExceptionDescription(Exception ex);
    }
}
