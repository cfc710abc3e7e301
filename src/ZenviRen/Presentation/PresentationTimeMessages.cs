namespace ZenviRen.Presentation
{
    /// <summary>
    /// Moves the presentation clock on by JumpSeconds: what falls in between plays at once.
    /// </summary>
    public class PresentationTimeJumpMessage : PresentationMessageBase
    {
        public float JumpSeconds;
    }

    /// <summary>
    /// Sets how fast the presentation clock runs.
    /// </summary>
    public class PresentationChangeTimeScaleMessage : PresentationMessageBase
    {
        public float TimeScale;
    }
}
