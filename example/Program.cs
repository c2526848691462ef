// The host's entry: boots the game and runs the commands of a file named on the command line, else of stdin.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.Boot();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
            if (!Host.Run(line)) break;
        return 0;
    }
}
