using System.Security.Cryptography;
using CymeNia.Common.Annotations;

namespace CymeNia.Common.Hashing
{
    [UsedImplicitly]
    public class Sha256HashAlgorithm : IHashAlgorithm
    {
        public byte[] ComputeHash(byte[] data)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(data);
            }
        }
    }
}
