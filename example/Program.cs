using System;

// The example host: does the engine's part (boots the game on the stand-in's player loop).
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("The stand-in's player loop is not written yet.");
        return 0;
    }
}
