// Stand-in for the maker's DVDVideoSoft.Resources library (no registry serves it): the shared
// texts that the program shows.
namespace DVDVideoSoft.Resources
{
    public static class CommonData
    {
        public const string ConversionCompleteSuccessful = "Conversion completed successfully.";
        public const string ConversionFailed = "Conversion failed.";
        public const string ConversionProgress = "Converting...";
        public const string FailedToLoadPresets = "Failed to load the presets.";
        public const string FileIsFailed = "Failed: ";
        public const string SomeFilesWereNotProcessed = "Some files were not processed.";
    }
}
