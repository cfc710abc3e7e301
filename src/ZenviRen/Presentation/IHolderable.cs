/*
 * Contract for playback that can jump in time, rescale speed and report completion.
 */
namespace ZenviRen.Presentation
{
    public interface IHolderable
    {
        void JumpTime(float seconds);
        void SetTimeScale(float scale);
        bool IsComplete();
    }
}
