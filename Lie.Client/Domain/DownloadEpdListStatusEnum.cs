namespace Lie.Client.Domain
{
    /// <summary>
    /// States of the home page's list of the user's EPDs on the server; each has its text under
    /// "DownloadEpdListStatusEnum" and its name.
    /// </summary>
    public enum DownloadEpdListStatusEnum
    {
        NoDownloadRequested,

        DownloadingEpdList,

        ListDownloadComplete,

        DownloadingSingleFile,

        OpenSingleFile
    }
}
