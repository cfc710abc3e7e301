/*
 * Holds the game object used to dim the screen.
 */
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class ScreenDimImage
    {
        private GameObject screenDimGameObject;
    }
}
