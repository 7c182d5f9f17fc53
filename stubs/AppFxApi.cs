// Stand-in for the maker's DVDVideoSoft.AppFxApi library (no registry serves it): the shared
// definitions, item types and exceptions, with the members the program calls.
using System;
using System.Collections.Generic;
using DVDVideoSoft.VideoUtils;

namespace DVDVideoSoft.AppFxApi
{
    public static class Defs
    {
        public enum ACT
        {
            AddItem, BeforeConfigurationChanged, CheckButtonsState, ConfigurationChanged, ItemsChanged,
            ModifyOptionsForm, OnAllItemsComplete, OnAppThemeChanged, OnCreateConversionItems,
            OnCultureChanged, OnItemComplete, OnMainAction, OnProcessingCancelled, PostConvert
        }

        public enum PN { AppPath, AvailableThemes, CurrentCulture, CurrentTheme, VersionStr }
    }

    /// <summary>An extension point: the program asks it to act on named actions.</summary>
    public interface IAppExtender
    {
        object DoAction(string action, object sender, object arg1, object arg2);
    }

    /// <summary>Thrown when the failure has already been shown to the user.</summary>
    public class CaughtAndHandledException : Exception
    {
        public CaughtAndHandledException(string message) : base(message) { }
    }

    public class ModuleMissingException : Exception
    {
        public ModuleMissingException(string module) : base("A required module is missing: " + module) { }
    }

    public class FileAdditionException : Exception
    {
        public enum ErrorTypeEnum { AlreadyExist, CannotOpen }

        public FileAdditionException(string message, ErrorTypeEnum errorType) : base(message)
        {
            ErrorType = errorType;
        }

        public ErrorTypeEnum ErrorType { get; private set; }
    }

    /// <summary>The options of one input: its tracks, timing and the tags to write.</summary>
    public class ConversionInfo : BasicInfo
    {
        public int SelectedVideoTrackId = -1;
        public double Duration = -1;
        public double OriginalFrameRate;
        public List<int> SelectedAudioTrackIds = new List<int> { -1 };
    }

    public class ConversionItem
    {
        public ConversionItem(string fileName, string name, object info, object trackSet)
        {
            FileName = fileName;
            Name = name;
            Info = info;
            TrackSet = trackSet;
        }

        public string FileName { get; private set; }
        public string Name { get; private set; }
        public string OutFileName { get; set; }
        public object Info { get; private set; }
        public object TrackSet { get; private set; }
    }

    /// <summary>The error left by one failed item.</summary>
    public class BasicErrorInfo
    {
        public BasicErrorInfo(int index, Exception exc)
        {
            Index = index;
            Exc = exc;
        }

        public int Index { get; private set; }
        public Exception Exc { get; private set; }
    }
}
