using System;
using Melvezo;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Plays the full-screen presentations that any screen may ask for (a card got, a card
    /// levelled up) under the scene's "Root", one helper each; when one ends, in success or not,
    /// its PresentationEnd runs the helper's MustComplete.
    /// </summary>
    public partial class SimplePresentationModule : Module
    {
        [Handler]
        private void OnHandle(ShowCardGet msg)
        {
            new CardGetPresentationHelper(msg.CardName, msg.OnComplete, null);
        }

        [Handler]
        private void OnHandle(ShowCardLevelUp msg)
        {
            new CardLevelUpPresentationHelper(msg.CardName, msg.OnComplete, null, msg.BeforeLevel, msg.AfterLevel, msg.BeforeUserLevel, msg.BeforeUserValue, msg.RewardExp);
        }

        [Handler]
        private void OnHandle(PresentationEnd msg)
        {
            if (msg.MustComplete != null)
                msg.MustComplete();
        }
    }

    public class ShowCardGet : MessageBase
    {
        public string CardName;
        public Action OnComplete;
    }

    public class ShowLeaderGet : MessageBase
    {
        public string LeaderName;
        public Action OnComplete;
    }

    public class ShowCardLevelUp : MessageBase
    {
        public string CardName;
        public int BeforeLevel;
        public int AfterLevel;
        public int BeforeUserLevel;
        public int BeforeUserValue;
        public int RewardExp;
        public Action OnComplete;
    }

    /// <summary>
    /// A presentation ended, completed or interrupted; MustComplete runs either way.
    /// </summary>
    public class PresentationEnd : MessageBase
    {
        public Action MustComplete;
    }
}
