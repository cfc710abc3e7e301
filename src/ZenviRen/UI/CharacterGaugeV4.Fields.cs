/*
 * A character's gauge parts: health and attack meters with their texts, and state selectors for
 * combat info, standby, synergy and the synergy icon.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI
{
    public partial class CharacterGaugeV4
    {
        [SerializeField] TextMeter healthMeter;
        [SerializeField] TextMeter attackMeter;
        [SerializeField] Text healthText;
        [SerializeField] Text attackText;

        [SerializeField] StateSelector_V3 combatInfoStatusSelector;
        /// <summary>
        /// A kill icon and a damage text come as a pair for each of P1 and P2.
        /// </summary>
        [SerializeField] GameObject killIconP1;
        [SerializeField] Text damageTextP1;
        [SerializeField] GameObject killIconP2;
        [SerializeField] Text damageTextP2;
        [SerializeField] GameObject lineAttackText;

        [SerializeField] StateSelector_V3 standbyStatusSelector;
        [SerializeField] StateSelector_V3 synergySelector;
        [SerializeField] StateSelector_V3 synergyIconSelector;
    }
}
