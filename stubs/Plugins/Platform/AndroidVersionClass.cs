// Stand-in for the Android build's AndroidVersionClass (replacement for running the game outside Unity): the app's version label.
public static class AndroidVersionClass
{
    public static string AndroidAppVersion
    {
        get { return AppVersionInfo.Label; }
    }
}
