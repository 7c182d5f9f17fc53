// Plain stand-in for the player of the list menu's Play item: there is no sound device here, so
// it keeps the open file and its play state and plays nothing.
using System.IO;

namespace DVDVideoSoft.Utils
{
    public class AudioPlayer
    {
        public string FileName { get; private set; }
        public bool IsOpen { get { return FileName != null; } }
        public bool IsPlaying { get; private set; }

        /// <summary>Opens only a file that exists.</summary>
        public void Open(string fileName)
        {
            Close();
            if (File.Exists(fileName))
                FileName = fileName;
        }

        public void Play(bool loop)
        {
            IsPlaying = IsOpen;
        }

        public void Close()
        {
            FileName = null;
            IsPlaying = false;
        }
    }
}
