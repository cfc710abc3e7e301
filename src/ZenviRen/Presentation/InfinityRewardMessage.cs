/*
 * Open and close messages for the infinity reward popup. Only the open message carries a stage id,
 * and both declare explicit parameterless constructors.
 */
namespace ZenviRen.Presentation
{
    /// <summary>
    /// 무한 전투 보상 팝업창 연출    
    /// </summary>
    public class OpenInfinityRewardPopupMessage : PresentationMessageBase
    {
        public OpenInfinityRewardPopupMessage() { }
        public int StageId { get; set; }
    }

    public class CloseInfinityRewardPopupMessage : PresentationMessageBase
    {
	    public CloseInfinityRewardPopupMessage() { }
    }
}
