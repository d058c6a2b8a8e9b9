/*
 * Plays a sound stream on a thread-pool thread so the caller can await it, logging playback
 * failures instead of throwing them.
 */
using System.Threading.Tasks;
using System.IO;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;

using MediaSoundPlayer = System.Media.SoundPlayer;

namespace CymeNia.Wpf.SoundPlayer
{
    [UsedImplicitly]
    public class SoundPlayer : ISoundPlayer
    {
        private readonly MediaSoundPlayer _mediaSoundPlayer;

        public SoundPlayer()
        {
            _mediaSoundPlayer = new MediaSoundPlayer();
        }

        public async Task PlayAsync(Stream soundStream)
        {
            await Task.Run(() => PlayInMediaSoundPlayer(soundStream));
        }

        private void PlayInMediaSoundPlayer(Stream soundStream)
        {
            try
            {
                _mediaSoundPlayer.Stream = soundStream;
                // Rewinds so a stream that was already read still plays from its start.
                _mediaSoundPlayer.Stream.Position = 0;
                _mediaSoundPlayer.PlaySync();
            }
            catch (System.Exception e)
            {
                // Only exceptions that IsCatchableExceptionType rejects escape; the rest are
                // logged and the task completes normally.
                if (!e.IsCatchableExceptionType())
                {
                    throw;
                }

                Common.Logger.LoggerContext.Current.LogError("Cannot play sound using System.Media.SoundPlayer.", e);
            }
        }
    }
}
