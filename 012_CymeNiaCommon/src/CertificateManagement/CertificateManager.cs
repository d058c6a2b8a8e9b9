/*
 * Reads, adds and removes X.509 certificates in a certificate store chosen by name and location.
 * Each method opens its own X509Store, read-only for queries and read-write for changes, does its
 * work and closes it, so no store handle is kept between calls.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

#endregion

namespace CymeNia.Common.CertificateManagement
{
    [UsedImplicitly]
    public class CertificateManager : ICertificateManager
    {
        #region Methods

        public IReadOnlyCollection<X509Certificate2> GetExistingCertificates(System.Func<X509Certificate2, bool> predicate,
                                                                             StoreName storeName,
                                                                             StoreLocation storeLocation)
        {
            var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            // ToList materializes the filtered certificates before Close, so the lazy Where is not
            // evaluated after the store is closed.
            var certificates = store.Certificates.Cast<X509Certificate2>().Where(predicate).ToList();
            store.Close();
            return certificates;
        }

        public void AddCertificateToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation)
        {
            var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            store.Close();
        }

        public void RemoveCertificatesFromStore(IEnumerable<X509Certificate2> certificates, StoreName storeName, StoreLocation storeLocation)
        {
            var store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadWrite);
            certificates.ForEach(store.Remove);
            store.Close();
        }

        #endregion
    }
}
