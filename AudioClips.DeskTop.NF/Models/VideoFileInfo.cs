/*
 * Declares an empty model class with no members.
 */
namespace AudioClips.DeskTop.NF.Models
{
    public class VideoFileInfo
    {
    }
}
