using Melvezo;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BattlefieldModule : Module
    {
        public class ShowCharactersMessage : PresentationMessageBase
        {
        }

        public class HideCharactersExceptMessage : PresentationMessageBase
        {
        }
    }
}
