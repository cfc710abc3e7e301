using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// The duel's presentation timings and looks, one group per part of the scene, as
    /// PresentationDataRepository loads them. Durations, delays and gaps are in seconds.
    /// </summary>
    public class PresentationData
    {
        public CommonPresentationData Common = new CommonPresentationData();
        public PlayerHandPresentationData PlayerHand = new PlayerHandPresentationData();
        public LeaderMotionPresentationData Leader = new LeaderMotionPresentationData();
        public CharacterPresentationData Character = new CharacterPresentationData();
        public BattlefieldRadarPresentationData BattlefieldRadar = new BattlefieldRadarPresentationData();
        public ProjectileData ProjectileData = new ProjectileData();
        public CardGetPresentationData CardGetData = new CardGetPresentationData();
        public GyroscopePresentationData Gyroscope = new GyroscopePresentationData();
        public SlotMachinePresentationData SlotMachineData = new SlotMachinePresentationData();
        public ComicsPresentationData ComicsPresentationData = new ComicsPresentationData();
        public AllOutAttackPresentationData AllOutAttack = new AllOutAttackPresentationData();
    }

    public class CommonPresentationData
    {
        public float ShowCenterCardFadeInDuration;
        public float ShowCenterCardWaitDuration;
        public float ShowCenterCardFadeOutDuration;
        public float ShowCenterCardCrackDuration;
        public float ExileAfterRemoveDelay;
        public float ExileCardAppearDuration;
        public float ExileCardHoldDuration;
        public float ExileCardCrackDuration;
        public float ExileCardFadeOutDuration;
        /// <summary>
        /// Where a speech bubble sits from the face it belongs to, per axis.
        /// </summary>
        public Vector2 SpeechBubbleOffset;
        public float BattlefieldWinningPoint;
        public float TrialSpeechDelay;
        public float CampaignOpponentSpeechDelay;
        public float CampaignSpeechGap;
        public float CampaignMySpeechDelay;
    }

    public class PlayerHandPresentationData
    {
        public Vector3 CenterPosition;
        public float CardGap;
        /// <summary>
        /// The slope of the hand's line, in degrees.
        /// </summary>
        public float CardAngle;
        public float CardScale;
        public float SelectCardScale;
        public float SelectCardDuration;
        public Ease SelectCardEase;
        public float GlowTime;
        public Ease GlowEase;
        public float HoldDuration;
        public float LocalMoveY;
        public float LocalMoveDuration;
        public Ease LocalMoveEase;
        public float OtherCardsMoveDuration;
        public Ease OtherCardsMoveEase;
        public float NoLibraryDuration;
        public Ease NoLibraryEase;
        public float AddMyHandCardDuration;
        public float DrawMyCardDuration;
        public float DiscardMyHandCardGap;
        public float AddOpponentHandCardDuration;
        public float AddOpponentHandCardGap;
        public Ease AddOpponentHandCardEase;
        public float CenterPositionDuration;
        public Ease CenterPositionEase;
        public float CenterRotationDuration;
        public Ease CenterRotationEase;
        public float CenterRotationStartDelay;
        public float HandPositionDurationX;
        public float HandPositionDurationY;
        public float HandPositionDurationZ;
        public Ease HandPositionEaseX;
        public Ease HandPositionEaseY;
        public Ease HandPositionEaseZ;
        public float HandScaleDuration;
        public Ease HandScaleEase;
        public float ChangeToHandCardDelay;
        public float ChangeToHandCardEffectDuration;
        /// <summary>
        /// The share of the draw sequence, from 0 to 1, after which the card turns into a hand
        /// card.
        /// </summary>
        public float ChangeToHandCardTiming;
        public float ToLibraryMoveDuration;
        public Ease ToLibraryMoveEase;
        public float ToLibraryRotateDuration;
        public Ease ToLibraryRotateEase;
        public Ease ToLibraryScaleEase;
    }

    /// <summary>
    /// How every leader idles and takes a hit (a leader card's own looks are its
    /// CardPresentationData.LeaderPresentationData).
    /// </summary>
    public class LeaderMotionPresentationData
    {
        public float LeaderIdleDuration;
        public float LeaderIdleScale;
        public float LeaderIdleStartOffset;
        public float LeaderHitDuration;
        public Ease LeaderHitMoveEase;
        public float LeaderHitMoveY;
        /// <summary>
        /// In hundredths of a unit.
        /// </summary>
        public float LeaderHitShakeStrength;
        public int LeaderHitShakeVibrato;
        public float LeaderSetHPDuration;
    }

    public class CharacterPresentationData
    {
        public float CharacterIdleScale;
        public Ease CharacterIdleEase;
        public float CharacterIdleDuration;
        public float CharacterSetHPDuration;
        public float CharacterSwapDuration;
    }

    public class BattlefieldRadarPresentationData
    {
        public float Duration;
        /// <summary>
        /// The time between two rows of the radar sweep.
        /// </summary>
        public float Interval;
        public float ShowResourceDelay;
        public float CardOutlineEffectDelay;
        public float TurnSideEffectDelay;
        public Color MyColor;
        public Color OpponentColor;
    }

    /// <summary>
    /// How each kind of projectile flies: its duration and its named numbers and eases.
    /// </summary>
    public class ProjectileData
    {
        /// <summary>
        /// The kind that an attack or trigger fires (its CurrentProjectileData).
        /// </summary>
        public ProjectileType ProjectileType;
        public Dictionary<ProjectileType, ProjectileBaseData> Projectiles = new Dictionary<ProjectileType, ProjectileBaseData>();

        public ProjectileBaseData CurrentProjectileData
        {
            get { return GetData(ProjectileType, false); }
        }

        public ProjectileData Clone()
        {
            var clone = new ProjectileData { ProjectileType = ProjectileType };
            foreach (var pair in Projectiles)
                clone.Projectiles.Add(pair.Key, pair.Value.Copy());
            return clone;
        }

        /// <summary>
        /// A copy the caller may change, unless copy is false; null for a kind with no row.
        /// </summary>
        public ProjectileBaseData GetData(ProjectileType type, bool copy = true)
        {
            ProjectileBaseData data;
            if (!Projectiles.TryGetValue(type, out data))
                return null;
            return copy ? data.Copy() : data;
        }
    }

    public class ProjectileBaseData
    {
        public string ProjectilePrefab;
        /// <summary>
        /// The colour set that tints the projectile (empty: as authored).
        /// </summary>
        public string ColorVariation;
        public float Duration;
        public Dictionary<string, float> FloatData = new Dictionary<string, float>();
        public Dictionary<string, Ease> EaseData = new Dictionary<string, Ease>();

        public ProjectileBaseData Copy()
        {
            return new ProjectileBaseData
            {
                ProjectilePrefab = ProjectilePrefab,
                ColorVariation = ColorVariation,
                Duration = Duration,
                FloatData = new Dictionary<string, float>(FloatData),
                EaseData = new Dictionary<string, Ease>(EaseData),
            };
        }
    }

    public class CardGetPresentationData
    {
        public float PlayCardGetStartTime;
        public float StartWhiteFadeInDuration;
        public float IdleTweenScale;
        public float IdleTweenDuration;
        public LoopType IdleTweenLoopType;
    }

    /// <summary>
    /// How far the views follow the device's tilt, in the duel (Max...) and on a detail card
    /// (Detail...).
    /// </summary>
    public class GyroscopePresentationData
    {
        public float Speed;
        public float Max;
        public float HardMax;
        public float Ratio;
        public float OverMaxReturnSpeed;
        public float ReturnSpeed;
        public float BackgroundRatio;
        public float OpponentOffsetRatio;
        public float DetailMax;
        public float DetailHardMax;
        public float DetailOverMaxReturnSpeed;
        public float DetailReturnSpeed;
        public float DetailBackgroundRatio;
        public float DetailXYRatio;
        public float CharacterRatio;
        public float CharacterRotationRatio;
    }

    public class SlotMachinePresentationData
    {
        public float WheelShakeStrength;
        public int WheelShakeVibrato;
        public float WheelShakeDuration;
        public Gradient StoppedSlotGradient;
        public Gradient NeighboringSlotGradient;
    }

    public class ComicsPresentationData
    {
        public float ZoomDuration;
        public Ease ScaleZoomEase;
        public Ease MoveEase;
    }

    public class AllOutAttackPresentationData
    {
        public float FinalBlowDuration;
    }
}
