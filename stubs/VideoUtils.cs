// Stand-in for the maker's DVDVideoSoft.VideoUtils library (no registry serves it): the media tags
// (read and written through TagLibSharp), the ffmpeg check and the format helpers, with the members
// the program calls.
using System;
using System.IO;
using System.Linq;
using DVDVideoSoft.AppFx;

namespace DVDVideoSoft.VideoUtils
{
    /// <summary>The tags of a media file.</summary>
    public class BasicInfo
    {
        public string TagTitle;
        public string TagArtist;
        public string TagAlbum;
        public string TagComment;
        public string TagGenreName;
        public uint TagYear;
        public uint TagTrack;
        public byte[] TagArtWork;
    }

    public interface IMediaTagsReader
    {
        BasicInfo Read(string fileName);
    }

    public interface IMediaTagsWriter
    {
        bool Initialized { get; }
        void Init(string sourcePath);
        void SetLogger(ILogWriter log);
        void Write(string fileName, BasicInfo info);
    }

    /// <summary>Reads and writes tags through TagLibSharp.</summary>
    public class MediaTagsWriter : IMediaTagsWriter, IMediaTagsReader
    {
        ILogWriter log;

        public bool Initialized { get; private set; }

        /// <summary>Ready once TagLibSharp, which does the work, can be loaded.</summary>
        public void Init(string sourcePath)
        {
            try
            {
                Initialized = TagLib.SupportedMimeType.AllExtensions.Any();
            }
            catch (Exception)
            {
                Initialized = false;
            }
        }

        public void SetLogger(ILogWriter log) { this.log = log; }

        public BasicInfo Read(string fileName)
        {
            using (TagLib.File file = TagLib.File.Create(fileName))
            {
                TagLib.Tag tag = file.Tag;
                return new BasicInfo
                {
                    TagTitle = tag.Title,
                    TagArtist = tag.FirstPerformer,
                    TagAlbum = tag.Album,
                    TagComment = tag.Comment,
                    TagGenreName = tag.FirstGenre,
                    TagYear = tag.Year,
                    TagTrack = tag.Track,
                    TagArtWork = tag.Pictures.Length > 0 ? tag.Pictures[0].Data.Data : null,
                };
            }
        }

        public void Write(string fileName, BasicInfo info)
        {
            using (TagLib.File file = TagLib.File.Create(fileName))
            {
                TagLib.Tag tag = file.Tag;
                tag.Title = info.TagTitle;
                tag.Performers = string.IsNullOrEmpty(info.TagArtist) ? new string[0] : new[] { info.TagArtist };
                tag.Album = info.TagAlbum;
                tag.Comment = info.TagComment;
                tag.Genres = string.IsNullOrEmpty(info.TagGenreName) ? new string[0] : new[] { info.TagGenreName };
                tag.Year = info.TagYear;
                tag.Track = info.TagTrack;
                if (info.TagArtWork != null)
                    tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(new TagLib.ByteVector(info.TagArtWork)) };
                file.Save();
            }
            if (log != null && log.IsDebugEnabled)
                log.Debug("Tags written to " + fileName);
        }
    }

    public static class AudioFormat
    {
        public enum ID { MP3 }

        public static string GetFormatExt(ID id) { return id.ToString().ToLowerInvariant(); }
    }

    public class MediaConvertionException : Exception
    {
        public MediaConvertionException(int code, string message) : base(message) { Code = code; }

        public int Code { get; private set; }
    }

    public static class VideoFunctions
    {
        /// <summary>The full path of a program found on the PATH, or null.</summary>
        public static string FindTool(string name)
        {
            string[] names = Environment.OSVersion.Platform == PlatformID.Unix ? new[] { name } : new[] { name + ".exe" };
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                foreach (string file in names.Select(n => Path.Combine(dir.Trim('"'), n)))
                    if (dir.Length > 0 && File.Exists(file))
                        return file;
            return null;
        }

        /// <summary>True when ffmpeg and ffprobe, which do the converter's work, are installed.</summary>
        public static bool CheckForAVConverter()
        {
            return FindTool("ffmpeg") != null && FindTool("ffprobe") != null;
        }
    }

    /// <summary>Plain stand-in: iTunes is no program of this machine.</summary>
    public static class iTunesHelper
    {
        public static bool IsITtunesInstalled { get { return false; } }
    }

    public static class Resources
    {
        public static class NestedIds
        {
            public const string Str_UnknownDuration = "--:--:--";
        }
    }
}
