// Stand-in for the Umeng game analytics class GA (replacement for running the game outside Unity): logs the events that it would send.
namespace Umeng
{
    public class GA : Analytics
    {
        protected GA()
        {
        }

        public static void StartLevel(string level)
        {
            Record("StartLevel " + level);
        }

        public static void Buy(string item, int amount, double price)
        {
            Record("Buy " + item + " " + amount + " " + price);
        }

        public static void Use(string item, int amount, double price)
        {
            Record("Use " + item + " " + amount + " " + price);
        }
    }
}
