namespace Melvezo
{
    /// <summary>
    /// Releasing what a holder keeps, leaving the holder empty.
    /// </summary>
    public static class Smart
    {
        public static void Cleanup(ref Chore chore)
        {
            chore.SafeCancel();
            chore = null;
        }
    }
}
