// Stand-in for the native PTVersionBinding plugin (replacement for running the game outside Unity): the app's version number.
public static class PTVersionBinding
{
    public static string AppVersion
    {
        get { return AppVersionInfo.Number; }
    }
}
