// Stand-in for Bitwave.Domain: the names of the library's log domains, passed to the log as plain strings.
namespace Bitwave
{
    public static class Domain
    {
        public const string Platform = "Platform";
        public const string Social = "Platform::Soc";
        public const string UX = "UX";
        public const string ModIO = "mod.io";
    }
}
