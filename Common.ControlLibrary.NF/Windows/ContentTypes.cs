/*
 * Marks whether a message window shows plain text or hosted controls.
 */
namespace Common.ControlLibrary.Windows
{
    public enum ContentTypes
    {
        Text,
        Control
    }
}
