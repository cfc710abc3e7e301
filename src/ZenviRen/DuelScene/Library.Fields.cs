/*
 * Inspector settings of the Library view, which player it shows, and the card objects it keeps.
 */
using System.Collections.Generic;
using EvtaRel;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class Library
    {
        [SerializeField] Image cardBackImage;
        /// <summary>
        /// These are defaults only; values saved in the scene or prefab replace them.
        /// </summary>
        [SerializeField] int maxCard = 10;
        [SerializeField] float offset = 0.02f;
        [SerializeField] float startHeight = 1f;
        [SerializeField] float dropTweenDuration = 0.4f;

        PlayerNo player;
        List<GameObject> libraryCards = new List<GameObject>();
    }
}
