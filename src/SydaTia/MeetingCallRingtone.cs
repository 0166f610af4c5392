/*
 * Plays the embedded meeting call ringtone in a loop and stops it. The player is created lazily on
 * the first Play and reused; a missing resource makes Play return silently and try again next
 * time.
 */
using System.IO;
using System.Media;
using System.Reflection;

namespace SydaTia
{
    class MeetingCallRingtone
    {
        #region Call ringtone

        static SoundPlayer ringtonePlayer = null;

        public static void Play()
        {
            if (ringtonePlayer == null)
            {
                Stream ringtoneStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SydaTia.AudioFiles.meeting_call_ringtone.wav");
                if (ringtoneStream != null)
                {
                    ringtonePlayer = new SoundPlayer(ringtoneStream);
                    ringtonePlayer.Load();
                }
                else
                {
                    return; // stream fail, return
                }
            }

            ringtonePlayer.PlayLooping();
        }

        public static void Stop()
        {
            // Stopping before any successful Play does nothing.
            if (ringtonePlayer != null)
            {
                ringtonePlayer.Stop();
            }
        }

        #endregion
    }
}
