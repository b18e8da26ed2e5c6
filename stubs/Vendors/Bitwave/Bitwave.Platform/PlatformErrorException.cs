// Stand-in for Bitwave.Platform.PlatformErrorException and its error codes: a platform failure that carries one code of any error enum.
using System;

namespace Bitwave.Platform
{
    public enum PlatformErrorCode
    {
        Initialization,
        ExternalServiceError,
        NotSupported
    }

    public enum SocialErrorCode
    {
        Connection
    }

    public enum FileSystemErrorCode
    {
        UnauthorizedAccessException,
        BAD_SAVE_CONTENT,
        MAX_BYTES_EXCEEDED
    }

    public readonly struct PlatformError
    {
        public PlatformError(Enum code)
        {
            Code = code ?? throw new ArgumentNullException(nameof(code));
        }

        public Enum Code { get; }

        public bool Is(Enum code) => Code != null && Code.Equals(code);

        public override string ToString() => Code == null ? "None" : Code.GetType().Name + "." + Code;
    }

    public class PlatformErrorException : Exception
    {
        public PlatformErrorException(Enum code, string message = null, Exception innerException = null)
            : base(message ?? new PlatformError(code).ToString(), innerException)
        {
            Error = new PlatformError(code);
        }

        public PlatformErrorException(Enum code, Exception innerException) : this(code, null, innerException)
        {
        }

        public PlatformError Error { get; }
    }
}
