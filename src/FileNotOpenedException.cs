/*
 * Defines the exception for a failed ConfigFile operation. It carries the failing method name, the
 * file path, the assumed encoding and the CFLastError code as read-only properties.
 */
using System;
using System.Text;

namespace Jalvavik.Core.Configuration
{
    [Serializable]
    public sealed class FileNotOpenedException : Exception
    {
        public FileNotOpenedException() { }
        public FileNotOpenedException(string message) : base(message) { }

        public FileNotOpenedException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Only this constructor sets the properties. The other constructors leave them null, and
        /// LastError stays at ErrorOk, its default zero value.
        /// </summary>
        public FileNotOpenedException(string methodName, string fileName, Encoding detectedEncoding, CFLastError lastError)
            : base($"{methodName} failed, ConfigFile error! LastError: {lastError} for the file at: \"{fileName}\", we are assuming this Encoding {detectedEncoding}")
        {
            this.MethodName = methodName;
            this.FileName = fileName;
            this.DetectedEncoding = detectedEncoding;
            this.LastError = lastError;
        }

        public string MethodName { get; }
        public string FileName { get; }
        public Encoding DetectedEncoding { get; }
        public CFLastError LastError { get; }
    }
}
