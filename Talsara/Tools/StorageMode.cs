namespace Talsara.Tools
{
    /// <summary>
    /// Enum to describe the modes of storage
    /// </summary>
    public enum StorageMode
{
    /// <summary>
    /// use file system for storage/retrieval
    /// </summary>
    FileSystem
    ,
    /// <summary>
    /// use IsolatedStorage for storage/retrieval
    /// </summary>
    IsolatedStorage
}
}
