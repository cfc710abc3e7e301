namespace ZenviRen.UI.Friend
{
    /// <summary>
    /// Tells the player that a friend asks for a duel; ModalModule opens it on
    /// OpenDuelRequestPopup.
    /// </summary>
    public class DuelRequestPopup : BasePopup
    {
        public void Initialize()
        {
            Open();
        }
    }
}
