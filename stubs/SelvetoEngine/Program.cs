// Stand-in pour SelvetoEngine, le moteur de rendu des live wallpapers : il ne montre ni fenêtre ni vidéo.
using System;
using System.IO;
using System.Threading;

namespace SelvetoEngine
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("Vidéo introuvable !");

                return 1;
            }

            Console.WriteLine("🎬 Live wallpaper : " + args[0]);

            // 🔥 Tourne jusqu'à ce qu'on le tue
            Thread.Sleep(Timeout.Infinite);

            return 0;
        }
    }
}
