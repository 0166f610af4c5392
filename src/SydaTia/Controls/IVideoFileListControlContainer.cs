using System;

namespace SydaTia.Controls
{
    /// <summary>
    /// Window hosting a VideoFileListControl (MeetingRecordingFilesWindow): busy state, messages, delete confirmation
    /// </summary>
    public interface IVideoFileListControlContainer
    {
        /// <summary>
        /// Raised after a recording file was deleted
        /// </summary>
        event Action DelVideoFileFinsihed;

        void ShowLoadingBox();

        void HideLoadingBox();

        void ShowMessageBox(string message, string detail);

        void ShowDelVideoFileConfirm(string fullName);
    }
}
