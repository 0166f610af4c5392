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
                Stream callRingtonePlayer = Assembly.GetExecutingAssembly().GetManifestResourceStream("SydaTia.AudioFiles.meeting_call_ringtone.wav");
                if (callRingtonePlayer != null)
                {
                    ringtonePlayer = new SoundPlayer(callRingtonePlayer);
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
            if (ringtonePlayer != null)
            {
                ringtonePlayer.Stop();
            }
        }

        #endregion
    }
}
