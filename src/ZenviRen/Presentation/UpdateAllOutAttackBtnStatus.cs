/*
 * Message carrying a single NeedUpdate flag for the all-out attack button.
 */
namespace ZenviRen.Presentation
{
    public class UpdateAllOutAttackBtnStatus : PresentationMessageBase
    {
        public bool NeedUpdate;
    }
}
