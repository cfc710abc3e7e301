/*
 * Declares the message types for the all-out attack presentation sequence, each a plain data
 * holder with no behaviour. All but AllOutAttackSetPresentationOption derive from
 * AllOutAttackPresentationMessageBase and so carry its IsMyLeaders side flag.
 * AllOutAttackSetPresentationOption derives straight from PresentationMessageBase and has no side
 * flag. Several types have no fields at all, so the message type alone is the signal to whatever
 * receives them.
 */
using System.Collections.Generic;
using ZenviRen.DuelScene;
using EvtaRel;

namespace ZenviRen.Presentation
{
    #region AllOutAttack
    
	public class AllOutAttackPresentationMessageBase : PresentationMessageBase
    {
	    /// <summary>
	    /// Defaults to true, so any derived message whose sender leaves it unset reports the local
	    /// side's leaders.
	    /// </summary>
	    public bool IsMyLeaders = true;
    }
    
    // AllOutAttack 시작
    public class AllOutAttackHideScreen : AllOutAttackPresentationMessageBase
    {
    }
    
    /// <summary>
    /// "끝낸다" 문구
    /// </summary>
    public class AllOutAttackShowFinishSentenceMessage : AllOutAttackPresentationMessageBase
    {
	    public string FormationID;
    }
    
    public class AllOutAttackLeaderRisingUpMessage : AllOutAttackPresentationMessageBase
    {
	    public int AttackCharacterCount;
    }

    /// <summary>
    /// "끝낸다" 이후 카메라가 리더를 따라다님
    /// </summary>
    public class AllOutAttackLeaderFocusMessage : AllOutAttackPresentationMessageBase
    {
	    public AllOutAttackLeaderFocusParameter Parameter;
    }
    
    public class AllOutAttackCameraMoveMessage : AllOutAttackPresentationMessageBase
    {
    }
    
	// 에너지가 오르는 동안 카메라를 줌인
    public class AllOutAttackEnergyUpMessage : AllOutAttackPresentationMessageBase
    {
    }
    
	// 에너지가 차는중.
    public class AllOutAttackEnergyDownMessage : AllOutAttackPresentationMessageBase
    {
	    /// <summary>
	    /// Holds null until the sender assigns a list, so receivers get no slots unless one is set.
	    /// </summary>
	    public List<SlotEnum> AttackerSlotEnumList;
    }

    public class AllOutAttackSideCutInMessage : AllOutAttackPresentationMessageBase
    {
	    public bool IsRightSide;
	    public string CardName;
    }

    public class AllOutAttackPlayFinishSequenceMessage : AllOutAttackPresentationMessageBase
    {
	    public bool IsPerfect;
    }

    public class AllOutAttackPlayAttackCounterMessage : AllOutAttackPresentationMessageBase
    {
	    public int AttackCount;
    }

    public class AllOutAttackPlayHitOnomatopoeicMessage : AllOutAttackPresentationMessageBase
    {
    }

    public class AllOutAttackPlaySmashSequenceMessage : AllOutAttackPresentationMessageBase
    {
    }

    public class AllOutAttackInitializeMessage : AllOutAttackPresentationMessageBase
    {
    }

    /// <summary>
		/// 전투라인 공격 연출에서 일부 슬롯을 제거하기 위해 설정한다.    
		/// </summary>
    public class AllOutAttackSetPresentationOption : PresentationMessageBase
    {
	    /// <summary>
	    /// Names the battleline attack type that the Active and OneTimeOption flags below refer to.
	    /// </summary>
	    public BattlelineAttackType Type;
	    public bool Active;
	    public bool OneTimeOption;
    }
    
    /// <summary>
    /// 각 캐릭터 필살기 컷인 메시지
    /// </summary>
    public class AllOutAttackCharacterCutInMessage : AllOutAttackPresentationMessageBase
    {
        public AllOutAttackCharacterCutInParameter Parameter;
        public string CardName;
    }	        

    /// <summary>
    /// AllOutAttack 종료
    /// </summary>
    public class AllOutAttackEndMessage : AllOutAttackPresentationMessageBase
    {
    }

    /// <summary>
    /// 편성필살기 그룹 컷인 메시지
    /// </summary>
    public class AllOutAttackGroupCutInMessage : AllOutAttackPresentationMessageBase
    {
        /// <summary>
        /// Carries a single attacker-data object, unlike the per-character cut-in message, which
        /// pairs a parameter with a card name.
        /// </summary>
        public AllOutAttackAttackerData AttackerData;
    }
    
    #endregion
}
