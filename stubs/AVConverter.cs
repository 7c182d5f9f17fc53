// Stand-in for the maker's DVDVideoSoft.AVConverter library (no registry serves it): the work is
// handed to ffmpeg (Debian's package): ffprobe opens a file, ffmpeg converts it on a worker thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using DVDVideoSoft.VideoUtils;

namespace DVDVideoSoft.AVConverter
{
    public class ProgressState
    {
        public ProgressState(bool isTotal, double value)
        {
            IsTotal = isTotal;
            Value = value;
        }

        public bool IsTotal { get; private set; }
        public double Value { get; private set; }
    }

    public class ItemProcessedEventArgs : EventArgs
    {
        public ItemProcessedEventArgs(int index, object state)
        {
            Index = index;
            State = state;
        }

        public int Index { get; private set; }
        public object State { get; private set; }
    }

    public interface IAVConverter
    {
        event ProgressChangedEventHandler ProgressChanged;
        event RunWorkerCompletedEventHandler Complete;
        event EventHandler<ItemProcessedEventArgs> ItemProcessed;
        event EventHandler<EventArgs<int>> ProceedToNextItem;

        double Duration { get; }
        int FirstVideoTrackIndex { get; }
        double OriginalFrameRate { get; }
        IList<BasicErrorInfo> ErrorInfos { get; }
        string[] SupportedVideoFormats { get; }
        string[] SupportedVideoCodecs { get; }
        string[] VideoExtensions { get; }

        void Init(IMediaTagsWriter tagsWriter, string sourcePath, bool debug);
        void SetTempPath(string path);
        void Open(string fileName);
        object GetAudioTracks();
        void Close();
        void Convert(IList<ConversionItem> items, Preset preset, bool addToITunes);
        void Cancel();
        void ClientIsReadyToReceiveNotifications(object sender, EventArgs e);
    }

    public class AVConverter : IAVConverter
    {
        static readonly string[] VideoContainers = { "avi", "mp4", "ipod", "matroska", "mov", "asf", "flv", "webm", "mpeg", "mpegts", "3gp", "vob" };

        readonly ILogWriter log;
        readonly ManualResetEvent clientReady = new ManualResetEvent(false);
        IMediaTagsWriter tagsWriter;
        string ffmpeg, ffprobe, tempPath;
        Dictionary<string, string> probe;
        List<BasicErrorInfo> errorInfos = new List<BasicErrorInfo>();
        volatile bool cancelled;
        volatile Process running;
        string[] formats, codecs, extensions;

        public event ProgressChangedEventHandler ProgressChanged;
        public event RunWorkerCompletedEventHandler Complete;
        public event EventHandler<ItemProcessedEventArgs> ItemProcessed;
        public event EventHandler<EventArgs<int>> ProceedToNextItem;

        public AVConverter(ILogWriter log)
        {
            this.log = log;
        }

        public void Init(IMediaTagsWriter tagsWriter, string sourcePath, bool debug)
        {
            this.tagsWriter = tagsWriter;
            ffmpeg = VideoFunctions.FindTool("ffmpeg");
            ffprobe = VideoFunctions.FindTool("ffprobe");
        }

        public void SetTempPath(string path) { tempPath = path; }

        /// <summary>Reads the file's streams with ffprobe; throws FileAdditionException when it is no media.</summary>
        public void Open(string fileName)
        {
            Close();
            string output;
            int code = Run(ffprobe, "-v error -show_format -show_streams -of flat " + Quote(fileName), out output);
            var values = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(output, "^([^=\\r\\n]+)=\"?(.*?)\"?\\r?$", RegexOptions.Multiline))
                values[m.Groups[1].Value] = m.Groups[2].Value;
            if (code != 0 || !StreamIndices(values, "audio").Concat(StreamIndices(values, "video")).Any())
                throw new FileAdditionException(fileName + " cannot be opened: " + output.Trim(), FileAdditionException.ErrorTypeEnum.CannotOpen);
            probe = values;
        }

        public void Close() { probe = null; }

        Dictionary<string, string> Probe
        {
            get
            {
                if (probe == null)
                    throw new InvalidOperationException("No file is open");
                return probe;
            }
        }

        /// <summary>The ffprobe numbers of the file's streams of one kind; cover pictures are no video.</summary>
        static IEnumerable<int> StreamIndices(Dictionary<string, string> values, string type)
        {
            for (int i = 0; values.ContainsKey("streams.stream." + i + ".index"); i++)
            {
                string attached;
                values.TryGetValue("streams.stream." + i + ".disposition.attached_pic", out attached);
                if (values["streams.stream." + i + ".codec_type"] == type && attached != "1")
                    yield return i;
            }
        }

        /// <summary>Seconds, or -1 when unknown.</summary>
        public double Duration
        {
            get
            {
                string text;
                double seconds;
                return Probe.TryGetValue("format.duration", out text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : -1;
            }
        }

        public int FirstVideoTrackIndex
        {
            get { return StreamIndices(Probe, "video").DefaultIfEmpty(-1).First(); }
        }

        public double OriginalFrameRate
        {
            get
            {
                int video = FirstVideoTrackIndex;
                string rate;
                if (video < 0 || !Probe.TryGetValue("streams.stream." + video + ".r_frame_rate", out rate))
                    return 0;
                string[] parts = rate.Split('/');
                double num, den = 1;
                if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out num)
                    || (parts.Length > 1 && !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out den)) || den == 0)
                    return 0;
                return num / den;
            }
        }

        public object GetAudioTracks()
        {
            var set = new TrackSet();
            foreach (int i in StreamIndices(Probe, "audio"))
            {
                string codec;
                Probe.TryGetValue("streams.stream." + i + ".codec_name", out codec);
                set.Tracks.Add(new TrackSet.BasicTrackInfo { Index = i, Codec = codec });
            }
            return set;
        }

        /// <summary>One entry per item of the last conversion: null for success, else its error.</summary>
        public IList<BasicErrorInfo> ErrorInfos { get { return errorInfos; } }

        /// <summary>Notifications of a conversion wait until the client has shown its progress window.</summary>
        public void ClientIsReadyToReceiveNotifications(object sender, EventArgs e)
        {
            clientReady.Set();
        }

        /// <summary>Starts converting on a worker thread and returns at once; Complete comes on the caller's thread.</summary>
        public void Convert(IList<ConversionItem> items, Preset preset, bool addToITunes)
        {
            cancelled = false;
            errorInfos = new List<BasicErrorInfo>();
            AsyncOperation operation = AsyncOperationManager.CreateOperation(null);
            var worker = new Thread(() =>
            {
                Exception failure = null;
                try
                {
                    while (!clientReady.WaitOne(100) && !cancelled) { }
                    for (int i = 0; i < items.Count && !cancelled; i++)
                    {
                        ProceedToNextItem?.Invoke(this, new EventArgs<int>(i));
                        BasicErrorInfo error = ConvertItem(items[i], preset, i, items.Count);
                        if (cancelled)
                            break;
                        errorInfos.Add(error);
                        ItemProcessed?.Invoke(this, new ItemProcessedEventArgs(i, error));
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                    log.Error("Conversion stopped: " + ex);
                }
                operation.PostOperationCompleted(_ => Complete?.Invoke(this, new RunWorkerCompletedEventArgs(null, failure, cancelled)), null);
            });
            worker.IsBackground = true;
            worker.Start();
        }

        BasicErrorInfo ConvertItem(ConversionItem item, Preset preset, int index, int count)
        {
            if (string.IsNullOrEmpty(preset.Extension))
                return new BasicErrorInfo(index, new MediaConvertionException((int)VideoDefs.DVSConverterError.INVALID_PRESET, "The preset names no format"));
            string ext = "." + preset.Extension.TrimStart('.');
            string temp = Path.Combine(Directory.Exists(tempPath) ? tempPath : Path.GetTempPath(), "~" + Guid.NewGuid().ToString("N") + ext);
            try
            {
                var info = item.Info as ConversionInfo;
                bool video = VideoDefs.IsVideoFormat(ext);
                var args = new StringBuilder("-y -hide_banner -nostdin -v error -i " + Quote(item.FileName));
                if (info != null && video && info.SelectedVideoTrackId >= 0)
                    args.Append(" -map 0:" + info.SelectedVideoTrackId);
                if (info != null && info.SelectedAudioTrackIds.Count > 0 && info.SelectedAudioTrackIds[0] >= 0)
                    args.Append(" -map 0:a:" + info.SelectedAudioTrackIds[0] + "?");
                if (!video)
                    args.Append(" -vn");
                else if (preset.VideoWidth > 0 && preset.VideoHeight > 0)
                    args.AppendFormat(" -vf scale={0}:{1}", preset.VideoWidth, preset.VideoHeight);
                args.Append(" -progress pipe:1 -nostats " + Quote(temp));

                double duration = info != null ? info.Duration : -1;
                string errors = RunFfmpeg(args.ToString(), duration, percent =>
                {
                    Report(false, percent);
                    Report(true, (index * 100.0 + percent) / count);
                });
                if (cancelled)
                    return null;
                if (errors != null)
                    return new BasicErrorInfo(index, new MediaConvertionException((int)VideoDefs.DVSConverterError.CONVERSION_FAILED, errors));
                if (tagsWriter != null && info != null && VideoDefs.IsTaggableFormat(temp))
                    tagsWriter.Write(temp, info);
                if (File.Exists(item.OutFileName))
                    File.Delete(item.OutFileName);
                File.Move(temp, item.OutFileName);
                Report(false, 100);
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Cannot convert " + item.FileName + ": " + ex.Message);
                return new BasicErrorInfo(index, ex);
            }
            finally
            {
                if (File.Exists(temp))
                    File.Delete(temp);
            }
        }

        void Report(bool total, double percent)
        {
            int value = (int)Math.Max(0, Math.Min(100, percent));
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(value, new ProgressState(total, value)));
        }

        /// <summary>Runs ffmpeg, reporting its progress output; returns its errors, or null when it succeeded.</summary>
        string RunFfmpeg(string args, double duration, Action<double> progress)
        {
            log.Debug("ffmpeg " + args);
            var errors = new StringBuilder();
            using (Process process = Start(ffmpeg, args))
            {
                running = process;
                if (cancelled)
                    Kill(process);
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
                process.BeginErrorReadLine();
                int last = -1;
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    Match m = Regex.Match(line, "^out_time_(?:us|ms)=(\\d+)");
                    if (m.Success && duration > 0)
                    {
                        int percent = (int)Math.Min(99, long.Parse(m.Groups[1].Value) / 10000.0 / duration);
                        if (percent != last)
                            progress(last = percent);
                    }
                }
                process.WaitForExit();
                running = null;
                lock (errors)
                    return process.ExitCode == 0 ? null : errors.ToString().Trim();
            }
        }

        public void Cancel()
        {
            cancelled = true;
            Process process = running;
            if (process != null)
                Kill(process);
        }

        static void Kill(Process process)
        {
            try
            {
                if (!process.HasExited)
                    process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>The muxers that ffmpeg can write.</summary>
        public string[] SupportedVideoFormats
        {
            get { return formats ?? (formats = ListNames("-muxers", "^ [ D]E\\s+(\\S+)")); }
        }

        /// <summary>The video encoders that ffmpeg holds.</summary>
        public string[] SupportedVideoCodecs
        {
            get { return codecs ?? (codecs = ListNames("-encoders", "^ V\\S*\\s+(\\S+)")); }
        }

        /// <summary>The file extensions of ffmpeg's video containers.</summary>
        public string[] VideoExtensions
        {
            get
            {
                if (extensions == null)
                {
                    string output;
                    extensions = VideoContainers.Intersect(SupportedVideoFormats)
                        .SelectMany(muxer =>
                        {
                            Run(ffmpeg, "-hide_banner -h muxer=" + muxer, out output);
                            Match m = Regex.Match(output, "Common extensions: ([^.\\r\\n]+)");
                            return m.Success ? m.Groups[1].Value.Split(',') : new string[0];
                        })
                        .Select(e => e.Trim()).Where(e => e.Length > 0).Distinct().ToArray();
                }
                return extensions;
            }
        }

        string[] ListNames(string option, string pattern)
        {
            string output;
            Run(ffmpeg, "-hide_banner " + option, out output);
            return Regex.Matches(output, pattern, RegexOptions.Multiline).Cast<Match>()
                .Select(m => m.Groups[1].Value).Where(n => n != "=").SelectMany(n => n.Split(',')).Distinct().ToArray();
        }

        static string Quote(string path)
        {
            return "\"" + path.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static Process Start(string tool, string args)
        {
            if (tool == null)
                throw new FileNotFoundException("ffmpeg is not installed");
            return Process.Start(new ProcessStartInfo(tool, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
        }

        static int Run(string tool, string args, out string output)
        {
            using (Process process = Start(tool, args))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                output += error.Result;
                return process.ExitCode;
            }
        }
    }
}
