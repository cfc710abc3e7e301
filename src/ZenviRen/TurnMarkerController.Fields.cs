/*
 * The turn marker's scene parts, each found by its path under the front UI layer: the marker root,
 * its turn text, and one marker for each side.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.DuelScene;
using ZenviRen.Localization;

namespace ZenviRen
{
    public partial class TurnMarkerController
    {
        [SceneObject("Front Layers/Front UI Layer/TurnMarker")]
        GameObject turnMarkerPrefab;

        [SceneObject("Front Layers/Front UI Layer/TurnMarker/TurnText")]
        TextTranslator turnText;

        [SceneObject("Front Layers/Front UI Layer/TurnMarker/MyTurnMarker")]
        TurnMarker myTurnMarker;

        [SceneObject("Front Layers/Front UI Layer/TurnMarker/OppTurnMarker")]
        TurnMarker oppTurnMarker;
    }
}
