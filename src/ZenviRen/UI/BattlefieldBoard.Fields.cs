/*
 * One player's board in a duel: its scene parts, the player and leader shown, the resource counts,
 * and the effect paths and projectile data used when resources change.
 */
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using ZenviRen.DuelScene;

namespace ZenviRen.UI
{
    public partial class BattlefieldBoard
    {
        [SerializeField] Transform resourcesIcon;

        [Injection] BattlefieldModule battlefield;

        /// <summary>
        /// FrontLayer returns this canvas's transform, so effects drawn over the board go under it.
        /// </summary>
        [SceneObject("Front Layers")] Canvas frontLayerCanvas;

        Text heroNameText;
        Text playerNameText;
        BattlefieldLifeGauge lifeGauge;
        Transform resource;
        Text maxResourceText;
        Text resourceText;
        RectTransform rectTransform;
        RectTransform effectTransform;
        ParticleSystem turnEffect;

        PlayerNo playerNo;
        string playerName;
        CardData leaderCard;
        bool isOpponent;
        bool isFirstShard;
        int currentResources;
        int currentMaxResource;
        bool somethingActive;

        string resourcesDecreaseEffectPath;
        string resourcesIncreaseEffectPath;
        ProjectileBaseData resourceProjectileData;
    }
}
