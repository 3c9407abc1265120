using System.IO;

namespace AudioClips.DeskTop.NF.ViewModels
{
    /// <summary>
    /// Removes the centre of a stereo song, where the vocals sit: each side less the other.
    /// </summary>
    public class AccompanimentExtractionViewModel : ExtractionViewModel
    {
        protected override string TargetExtension => Path.GetExtension(FilePath);

        protected override string Options => "-af \"pan=stereo|c0=c0-c1|c1=c1-c0\"";
    }
}
