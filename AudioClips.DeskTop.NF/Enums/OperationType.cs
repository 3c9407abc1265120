namespace AudioClips.Desktop.Enums
{
    /// <summary>
    /// What a (target, operation, payload) message between view models and views asks for.
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Show the payload as text in a message window.
        /// </summary>
        MsgWindow,
        /// <summary>
        /// Open the multi-select file dialog.
        /// </summary>
        SelectionFile_Multiselect
    }
}
