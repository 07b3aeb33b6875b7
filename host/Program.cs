using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        GameHost.Start();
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
