using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// リーダーマスターのデータ
	/// </summary>
	public class LeaderData
	{
		/// <summary>
		/// クライアント用：リーダーの名前
		/// </summary>
		public LeaderName Name;
		/// <summary>
		/// パフォーマンス用：プレイ可能かどうか
		/// </summary>
		public bool Playable;
		/// <summary>
		/// 取得方法がギフトコードで獲得できるかどうか
		/// </summary>
		public bool GetLeader;
		/// <summary>
		/// 既定のHP
		/// </summary>
		public int DefaultHp;
		/// <summary>
		/// リーダーに持たせている汎用パラメーター1
		/// </summary>
		public string LeaderValue1;
		/// <summary>
		/// リーダーに持たせている汎用パラメーター2
		/// </summary>
		public string LeaderValue2;
		/// <summary>
		/// リーダーに持たせている汎用パラメーター3
		/// </summary>
		public string LeaderValue3;
		/// <summary>
		/// リーダースキルが使用可能かどうか
		/// </summary>
		public bool LeaderSkillUsable;
		/// <summary>
		/// バリアント時にオリジナルとなるリーダー名称
		/// </summary>
		public LeaderName OriginalName;
		/// <summary>
		/// Newtonsoft.Json builds rows through this constructor. These fields serialize with
		/// PascalCase keys, unlike the camelCase message fields, and nothing is validated.
		/// </summary>
		public LeaderData(LeaderName Name, bool Playable, bool GetLeader, int DefaultHp, string LeaderValue1, string LeaderValue2, string LeaderValue3, bool LeaderSkillUsable, LeaderName OriginalName)
		{
			this.Name = Name;
			this.Playable = Playable;
			this.GetLeader = GetLeader;
			this.DefaultHp = DefaultHp;
			this.LeaderValue1 = LeaderValue1;
			this.LeaderValue2 = LeaderValue2;
			this.LeaderValue3 = LeaderValue3;
			this.LeaderSkillUsable = LeaderSkillUsable;
			this.OriginalName = OriginalName;
		}
	}

	/// <summary>
	/// 【遊戯部専用】バリアントリーダー設定
	/// </summary>
	public class VariantLeaderData
	{
		/// <summary>
		/// リーダー名
		/// </summary>
		public LeaderName Name;
		/// <summary>
		/// オリジナルとなるリーダー名（協力リーダーの場合利用）
		/// </summary>
		public string OriginalLeader;
		/// <summary>
		/// OriginalLeader is a plain string, whereas LeaderData.OriginalName is a LeaderName.
		/// Nothing in this class ties the two together.
		/// </summary>
		public VariantLeaderData(LeaderName Name, string OriginalLeader)
		{
			this.Name = Name;
			this.OriginalLeader = OriginalLeader;
		}
	}
}
