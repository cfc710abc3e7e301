/*
 * Inspector-set references of a turn marker, from its passive view and name to its timer
 * background, turn state group, timer effect and three timer texts, plus the controller it works
 * with.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.DuelScene
{
    public partial class TurnMarker
    {
        /// <summary>
        /// What the marker shows while it is not counting down.
        /// </summary>
        [SerializeField] GameObject passive;
        public GameObject Passive { get { return passive; } }

        [SerializeField] GameObject markerName;
        [SerializeField] GameObject timerBg;
        [SerializeField] StateSelector_V3 turnGroup;
        [SerializeField] GameObject timerEffectGo;
        [SerializeField] Text turnTimerText;
        [SerializeField] Text secTimerText;
        [SerializeField] Text mSecTimerText;

        /// <summary>
        /// Not serialized, so Unity leaves it null until code assigns it.
        /// </summary>
        TurnMarkerController controller;
    }
}
