// Stand-in for the Unity engine: the player loop that runs frames between typed commands.
using System.IO;

namespace UnityEngine.PlayerLoop
{
    public static class Player
    {
        public static int Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Engine.Frame(Time.FrameLength);
            }
            return 0;
        }
    }
}
