/*
 * Holds the card level-up presentation's state: its serialized scene parts, the card and indicator
 * objects it keeps, and the card's and user's numbers before and after the level-up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Data;
using ZenviRen.Presentation;

namespace ZenviRen.CardLevelUpScene
{
    public partial class CardLevelUpPresentation
    {
        /// <summary>
        /// Constant paths for the detail card and the upgrade top, kept beside the fields that hold
        /// those objects.
        /// </summary>
        const string DETAIL_CARD_PATH = "Prefabs/UI/Card/CARD_Detail";
        const string UPGRADE_TOP_PATH = "Prefabs/UI/UpgradeTop";

        /// <summary>
        /// The presentation's camera, the canvas the card is shown on, the image that holds the
        /// card's capture, and the director of its timeline.
        /// </summary>
        [SerializeField] private GameObject cam;
        [SerializeField] private GameObject cardCanvas;
        [SerializeField] private GameObject dummy;
        [SerializeField] private PlayableDirectorHelper directorHelper;

        private Camera gameCamera;

        private GameObject detailCard;
        private GameObject upgradeTop;
        private UpgradeDifferenceIndicator upgradeTopIndicator;
        private ExpIndicator expIndicator;
        private Text attackText;
        private Text healthText;
        private Button inputBlock;
        private Text proceedText;
        private Tween proceedBlinkTween;

        private bool isSetup;
        private CardData cardData;
        /// <summary>
        /// The card's level, health and attack, each stored as a before and after pair.
        /// </summary>
        private int beforeCardLevel;
        private int afterCardLevel;
        private int beforeHealth;
        private int afterHealth;
        private int beforeAttack;
        private int afterAttack;
        /// <summary>
        /// The user's level and value at the start, together with the experience reward.
        /// </summary>
        private int beforeUserLevel;
        private int beforeUserValue;
        private int rewardExp;
    }
}
