/*
 * Handles ShowLeaderGet by starting a leader-got presentation with the message's leader name and
 * callback.
 */
using Melvezo;

namespace ZenviRen.Presentation
{
    public partial class SimplePresentationModule
    {
        [Handler]
        private void OnHandle(ShowLeaderGet msg)
        {
            new LeaderGetPresentationHelper(msg.LeaderName, msg.OnComplete, null);
        }
    }
}
