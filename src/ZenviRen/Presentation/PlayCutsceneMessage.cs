using System;
using EvtaRel;

namespace ZenviRen.Presentation
{
	/// <summary>
	/// 컷씬 플레이가 요청될 때 날아오는 메시지
	/// </summary>
	#region 컷씬 플레이
	public class PlayCutsceneMessage : PresentationMessageBase
	{
		public CutsceneType Type;
        public string DialogueKey;
        /// <summary>
        /// JsonString and Parameters are extra cutscene input that travels with the dialogue key.
        /// </summary>
        public string JsonString;
        public string[] Parameters;
		/// <summary>
		/// The sender is notified through OnComplete when the cutscene ends.
		/// </summary>
		public Action OnComplete;
	}
    #endregion
}
