using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_ReceiveReward
	{
		/// <summary>
		/// /// Orig: なし
		/// /// New: 省略予定
		/// </summary>
		public class Arg : IJsonMessage
		{
			public Arg()
			{
			}
		}

		/// <summary>
		/// /// Orig: ユーザのリソースの更新データ（報酬受取で変化するデータ）
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			/// <summary>
			/// The patch is mandatory. The reply carries nothing else, so what was granted reaches
			/// the client only through it.
			/// </summary>
			public Ret(DocumentPatch userPatch)
			{
				this.userPatch = userPatch;
				Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
			}
		}
	}
}
