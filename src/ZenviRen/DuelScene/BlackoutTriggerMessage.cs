using System.Collections.Generic;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// RemoveCharacters stays null until assigned, so handlers see null when no list was given.
    /// </summary>
    public class BlackoutTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// 대상 몬스터가 전장에서 이탈한다 정보
        /// </summary>
        public List<RemoveCharacter> RemoveCharacters;
    }
}
