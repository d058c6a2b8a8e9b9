/*
 * Contract for playing sound read from a caller-supplied stream, awaited as a Task.
 */
using System.IO;
using System.Threading.Tasks;

namespace CymeNia.Wpf.SoundPlayer
{
    public interface ISoundPlayer
    {
        Task PlayAsync(Stream soundStream);
    }
}
