/*
 * Keeps a static list of Application instances so that Initialize accepts each instance once and
 * CheckIfInitialized reports whether it has been added.
 */
using System.Collections.Generic;
using System.Windows;

namespace CymeNia.Wpf.Extensions
{
    public static class ApplicationExtensions
    {
        private static readonly List<Application> InitializedApplications;

        static ApplicationExtensions()
        {
            InitializedApplications = new List<Application>();
        }

        public static void Initialize(this Application app)
        {
            // A second call for the same instance throws; entries are never removed, so this holds
            // for the lifetime of the list.
            if (CheckIfInitialized(app))
            {
                throw new System.InvalidOperationException("Application has already been initialized.");
            }

            InitializedApplications.Add(app);
        }

        public static bool CheckIfInitialized(this Application app)
        {
            return InitializedApplications.Contains(app);
        }
    }
}
