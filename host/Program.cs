/*
 * Starts the game from command-line options and feeds it standard input line by line. The server
 * is started before GameHost.Start so its address reaches the prefs. Reading stops at end of input
 * or when Command returns false; a failing command only prints its message.
 */
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int server = Array.IndexOf(args, "--server");
        if (server >= 0)
        {
            GameHost.ServerAddress = StandInServer.Start(server + 1 < args.Length ? args[server + 1] : StandInServer.DefaultFolder);
            Console.WriteLine("Stand-in server at " + GameHost.ServerAddress);
        }
        int scene = Array.IndexOf(args, "--scene");
        int challenge = Array.IndexOf(args, "--challenge");
        SceneTable.ChallengeToTest = challenge >= 0 ? args[challenge + 1] : string.Empty;
        GameHost.Start(scene >= 0 ? args[scene + 1] : SceneTable.FirstScene);
        GameHost.Wait(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!GameHost.Command(line))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("> " + e.Message);
            }
        }
        EngineLoop.Quit();
        return 0;
    }
}
