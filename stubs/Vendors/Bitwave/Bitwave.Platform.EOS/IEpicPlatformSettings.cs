// Stand-in for Bitwave.Platform.EOS's settings: the Epic Online Services product settings and the EOS SDK log levels.
namespace Bitwave.Platform.EOS
{
    public enum EpicLogLevel
    {
        Off = 0,
        Fatal = 100,
        Error = 200,
        Warning = 300,
        Info = 400,
        Verbose = 500,
        VeryVerbose = 600
    }

    public interface IEpicPlatformSettings : INativePlatformSettings
    {
        string ProductName { get; }

        string ProductId { get; }

        string SandboxId { get; }

        string DeploymentId { get; }

        string ClientId { get; }

        string ClientSecret { get; }

        EpicLogLevel LogLevel { get; }
    }
}
