using Melvezo;

namespace ZenviRen.DuelScene
{
    public partial class MyPlayerHandModule
    {
        /// <summary>
        /// The hand on the screen: the card views and their layout.
        /// </summary>
        [SceneObject("Root/MyPlayerHandLayer/MyPlayerHand")]
        MyPlayerHandBehaviour handBehaviour;
    }
}
