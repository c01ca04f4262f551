// Replacement for the on-screen message library (ScoreFlash): each message is written on a line.
public static class ScoreFlash
{
    public static void Push(string message) { System.Console.WriteLine(message); }
}
