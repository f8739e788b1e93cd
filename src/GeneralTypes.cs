/*
 * Enumerations for how a ConfigFile is opened and which error it last recorded.
 */
namespace Jalvavik.Core.Configuration
{
    #region enums
    public enum CFAccessMode
    {
        ReadOp = 0,
        WriteOp = 1,
        ReadWriteOp = 2
    }

    public enum CFLastError
    {
        /// <summary>
        /// ErrorOk is the zero value, so a default CFLastError means no error.
        /// </summary>
        ErrorOk,
        FileNotFound,
        FailedToOpenFile,
        WrongAccessMode,
        BadConfigStructure,
        UnknownAccessMode,
        FileCorruptConfigIgnored,
        FileEmpty,
        ConfigNotFound,
        SectionNotFound,
        ConfigExist
    }
    #endregion enums
}
