// Stand-in for the Indiefreaks Game Framework (IGF): debug logging to the console.
using System;

namespace Indiefreaks.Xna.Utils
{
    public static class DebugHelper
    {
        public static void Log(string message)
        {
            Console.WriteLine(message);
        }
    }
}
