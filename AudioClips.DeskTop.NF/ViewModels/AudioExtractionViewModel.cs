namespace AudioClips.DeskTop.NF.ViewModels
{
    /// <summary>
    /// Writes a video's sound track as an MP3.
    /// </summary>
    public class AudioExtractionViewModel : ExtractionViewModel
    {
        protected override string TargetExtension => ".mp3";

        protected override string Options => "-vn";
    }
}
