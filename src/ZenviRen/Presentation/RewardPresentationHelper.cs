using System;
using System.Collections.Generic;
using ZenviRen.UI;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Plays what is shown of rewards before their popup opens, then calls onComplete. No reward
    /// has a presentation of its own here, so onComplete runs at once.
    /// </summary>
    public static class RewardPresentationHelper
    {
        public static void Play(List<MailRewardData> rewards, Action onComplete)
        {
            if (onComplete != null)
                onComplete();
        }
    }
}
