/*
 * Shared timing and easing values for match presentation, kept alongside DOTween Ease settings.
 * The fields are static and not readonly, so a change anywhere at runtime affects every later
 * reader. ConditionTrigger, DamageTrigger and HealTrigger map string keys to per-entry timings,
 * and each has a matching *Default value.
 */
using System.Collections.Generic;
using DG.Tweening;

namespace ZenviRen.Data
{
    public static class PresentationTimingConstants
    {
        public static float CoinTossDuration = 1.0f;

        public static float SetTurnDuration = 0.0f;

        public static float RibbonDefaultDuration = 1.5f;

        public static float HandCardsAlignDuration = 0.4f;

        public static float HudAppearDuration = 0.6f;
        /// <summary>
        /// Ease.OutBack overshoots its target slightly before settling, giving the HUD and leader
        /// entrances a small bounce.
        /// </summary>
        public static Ease HudAppearEase = Ease.OutBack;

        public static float LeaderAppearDuration = 0.8f;
        public static Ease LeaderAppearEase = Ease.OutBack;
        public static float LeaderDisappearDuration = 0.8f;
        /// <summary>
        /// Ease.InBack pulls back slightly before moving, the mirror of the OutBack entrance.
        /// </summary>
        public static Ease LeaderDisappearEase = Ease.InBack;

        public static float LeaderSpawnDuration = 0.77f;

        public static float BattlefieldAppearDuration = 1.0f;
        public static float BattlefieldDisappearDuration = 0.0f;

        public static float SetResourceDuration = 1.0f;
        public static float SetResourceMaxDuration = 1.0f;

        public static float DiscardHandCardDuration = 0.25f;

        public static float DiscardAndShowCenterCardDuration = 1.7f;

        public static float AddOpponentHandCardDelay = 0.6f;
        public static float AddOpponentHandCardDuration = 0.25f;

        public static float FitDetailToHandScale = 0.3f;

        public static float EnterTheBattlefieldDuration = 0.0f;

        public static float SlotHighlightDuration = 0.8f;
        public static float SlotHighlightDistance = 0.3f;

        public static float AllOutBgChangeDelay = 0.4f;

        public static float FlipCardDuration = 0.15f;

        public static float AddCardToLibraryFromUsedZoneDuration = 0.5f;
        public static float TriggerBasic = 1.2f;
        public static float KOBasic = 1.0f;
        public static float GlowBasic = 1.2f;

        // Timing of presenting trigger animation
        public static float ConditionTriggerDefault = 1.0f;
        public static Dictionary<string, float> ConditionTrigger = new Dictionary<string, float>()
        {
            { "DoctorStrangeStephenVincentStrange", 0.0f },
        };

        // Timing of presenting trigger animation on leader
        public static float DamageLeaderDefault = 1.0f;

        // Timing of presenting trigger animation on minion
        public static float DamageTriggerDefault = 1.0f;
        /// <summary>
        /// The listed entries run from 1.5 to 2.5, all longer than DamageTriggerDefault's 1.0.
        /// </summary>
        public static Dictionary<string, float> DamageTrigger = new Dictionary<string, float>()
        {
            { "StarLordPeterQuill", 1.5f },
            { "ThorThorOdinson", 1.5f },
            { "KangtheConquerorNathanielRichards", 2.0f },
            { "GreenGoblinNormanOsborn", 2.5f },
        };

        // Timing of presenting trigger animation on minion
        public static float HealTriggerDefault = 1.0f;
        /// <summary>
        /// Empty, so a lookup of any key here finds nothing.
        /// </summary>
        public static Dictionary<string, float> HealTrigger = new Dictionary<string, float>()
        {
        };
    }
}
