// The start: does Unity's part and no more. Filled in with the engine stand-in.
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
