// Stand-in for the app version that the native store build reports (replacement for running the game outside Unity).
internal static class AppVersionInfo
{
    public const string Number = "1.0.1";
    public const string Label = "僵尸杀手 v" + Number;
}
