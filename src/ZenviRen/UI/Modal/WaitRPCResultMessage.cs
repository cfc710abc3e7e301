/*
 * Adds nothing to SuccessMessageBase; its constructor only calls the base constructor.
 */
using Melvezo;

namespace ZenviRen.UI.Modal
{
    public class WaitRPCResultMessage : SuccessMessageBase
    {
        public WaitRPCResultMessage() : base()
        {
        }
    }
}
