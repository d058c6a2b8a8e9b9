using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace CymeNia.Common.CertificateManagement
{
    public interface ICertificateManager
    {
        IReadOnlyCollection<X509Certificate2> GetExistingCertificates(Func<X509Certificate2, bool> predicate, StoreName storeName, StoreLocation storeLocation);

        void AddCertificateToStore(X509Certificate2 certificate, StoreName storeName, StoreLocation storeLocation);

        void RemoveCertificatesFromStore(IEnumerable<X509Certificate2> certificates, StoreName storeName, StoreLocation storeLocation);
    }
}
