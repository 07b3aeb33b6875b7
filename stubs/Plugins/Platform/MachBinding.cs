// Stand-in for the native MachBinding plugin (replacement for running the game outside Unity): device uptime from this machine.
using System;
using System.Globalization;
using System.IO;

public static class MachBinding
{
    public static double Uptime()
    {
        try
        {
            string text = File.ReadAllText("/proc/uptime");
            string first = text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0];
            double seconds;
            if (double.TryParse(first, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return seconds * 1000.0;
            }
        }
        catch (Exception)
        {
        }
        return Environment.TickCount64;
    }
}
