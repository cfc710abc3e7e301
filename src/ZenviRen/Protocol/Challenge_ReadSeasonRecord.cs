using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	public class Challenge_ReadSeasonRecord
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
		/// /// Orig: ユーザのリソースの更新データ（最新のシーズンの成績が生成されたことにより変化したデータ）
		/// /// New: 既存互換
		/// /// 
		/// /// Orig: シーズン成績
		/// /// New: 既存互換
		/// </summary>
		public class Ret : IJsonMessage
		{
			public DocumentPatch userPatch;
			public ChallengeSeasonRecordRow record;
			/// <summary>
			/// Here record is mandatory while userPatch is not asserted, the reverse of most
			/// replies in this set.
			/// </summary>
			public Ret(DocumentPatch userPatch, ChallengeSeasonRecordRow record)
			{
				this.userPatch = userPatch;
				this.record = record;
				Assert.IsNotNull(record, "must not be null: record ChallengeSeasonRecordRow");
			}
		}
	}
}
