using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 블랙팬서 : ProcessReflectAttack
    /// 반사 대미지 계산식 B -> A
    /// </summary>
    public class BlackPantherReflectAttackTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Melee attack data for the reflected hit; null until assigned.
        /// </summary>
        public MeleeAttack MeleeAttack;

        /// <summary>
        /// The characters whose attack is reflected back at them.
        /// </summary>
        public List<Character> TargetCharacters = new List<Character>();
    }
}
