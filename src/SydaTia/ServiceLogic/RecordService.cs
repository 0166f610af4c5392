using SydaTia.Models.Response;

namespace SydaTia.ServiceLogic
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Local meeting recordings: the video files the SDK writes under the recording folder (see Meeting.SetFixedRecordingPath)
    /// </summary>
    public class RecordService
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Folder the SDK records into
        /// </summary>
        private static string RecordFolder
        {
            get
            {
                return Path.Combine(BrisaLinInitTask.AppPath, "RecordFiles");
            }
        }

        /// <summary>
        /// Every recorded video (*.mp4) under the recording folder, its subfolders included
        /// </summary>
        public List<RecordDataModel> GetAllRecords()
        {
            var records = new List<RecordDataModel>();
            if (!Directory.Exists(RecordFolder))
            {
                return records;
            }

            foreach (var file in new DirectoryInfo(RecordFolder).GetFiles("*.mp4", SearchOption.AllDirectories))
            {
                records.Add(new RecordDataModel
                {
                    RecordName = Path.GetFileNameWithoutExtension(file.Name),
                    RecordPath = file.FullName,
                    RecordDateTime = file.CreationTime,
                    RecordDate = file.CreationTime.ToString("yyyy-MM-dd"),
                    RecordTime = file.CreationTime.ToString("HH:mm")
                });
            }
            return records;
        }

        public void DeleteRecord(string fullName)
        {
            if (File.Exists(fullName))
            {
                File.Delete(fullName);
                logger.Info("recording deleted: {0}", fullName);
            }
        }

        /// <summary>
        /// Opens the folder of the file in Explorer with the file selected
        /// </summary>
        public void OpenFolder(string fullName)
        {
            Process.Start("explorer.exe", "/select,\"" + fullName + "\"");
        }

        /// <summary>
        /// Plays the video with the default player; false when the file does not exist
        /// </summary>
        public bool PlayVideo(string fullName)
        {
            return OpenWithDefaultProgram(fullName);
        }

        /// <summary>
        /// Plays the audio-only file the SDK writes beside the video (*.m4a, the one with the same name first);
        /// false when there is none
        /// </summary>
        public bool PlayVoice(string fullName)
        {
            string folder = Path.GetDirectoryName(fullName);
            if (!Directory.Exists(folder))
            {
                return false;
            }

            string sameName = Path.ChangeExtension(fullName, ".m4a");
            string audioFile = File.Exists(sameName) ? sameName : Directory.GetFiles(folder, "*.m4a").FirstOrDefault();
            return audioFile != null && OpenWithDefaultProgram(audioFile);
        }

        private static bool OpenWithDefaultProgram(string fullName)
        {
            if (!File.Exists(fullName))
            {
                return false;
            }

            Process.Start(new ProcessStartInfo(fullName) { UseShellExecute = true });
            return true;
        }
    }
}
