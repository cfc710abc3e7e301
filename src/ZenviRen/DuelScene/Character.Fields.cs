using System.Collections.Generic;
using UnityEngine;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public partial class Character
    {
        /// <summary>
        /// The shades of the figure, in the order of the engine's
        /// EvtaRel.Duel.Character.GradientType; None is no shade.
        /// </summary>
        public enum GradientType
        {
            Enemy,
            Attackable,
            Unreachable,
            Exhausted,
            None,
        }

        [SerializeField] CharacterFigure figure;
        [SerializeField] CharacterGradient gradient;
        [SerializeField] CharacterTextPopup textPopup;
        [SerializeField] Canvas canvas;
        [SerializeField] RectTransform billboardTransform;
        [SerializeField] Transform characterGaugePivot;

        CharacterGaugeV4 gauge;
        bool useMaskForCampaign;

        bool dangeEffectActivate;
        GameObject dangerParticle;
        GameObject dangerParticleFront;

        bool isAttackReadyFireActive;
        GameObject attackReadyFire;
        GameObject attackReadyFireFront;

        /// <summary>
        /// Effects attached to the character: pooled ones go back to the pool, the others are
        /// destroyed, when it leaves the board.
        /// </summary>
        readonly List<GameObject> ToDespawnObjects = new List<GameObject>();
        readonly List<GameObject> ToDestroyObjects = new List<GameObject>();
    }
}
