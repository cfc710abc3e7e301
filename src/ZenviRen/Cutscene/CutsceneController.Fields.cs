using Melvezo;
using UnityEngine;

namespace ZenviRen.Cutscene
{
    public partial class CutsceneController
    {
        /// <summary>
        /// Holds the dialogue, the touch catcher ("SkipButton") and the hint text while a
        /// cutscene plays.
        /// </summary>
        [SceneObject("Front UI Layer/Cutscene Layer")]
        GameObject cutsceneLayer;

        /// <summary>
        /// Made beside the cutscene layer when the module registers; outlives each cutscene.
        /// </summary>
        GameObject persistentLayer;

        /// <summary>
        /// The cover of the screen's notch margins, found when a cutscene starts or ends.
        /// </summary>
        GameObject cutsceneNotchCover;

        DialogueBase dialogue;

        /// <summary>
        /// The info button a press was passed on to, until the press ends.
        /// </summary>
        GameObject clickedAboutCharacterButton;
    }
}
