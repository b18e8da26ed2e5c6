// Stand-in for mod.io's RestApiPlatform (global namespace): the platform named in mod.io's request header.
public enum RestApiPlatform
{
    WindowsStore
}
