namespace CymeNia.Common.Hashing
{
    public interface IHashAlgorithm
    {
        byte[] ComputeHash(byte[] data);
    }
}
