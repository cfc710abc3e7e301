using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 通常カードの静的情報
	/// </summary>
	public class CardData
	{
		/// <summary>
		/// カード名
		/// </summary>
		public CardName name;
		/// <summary>
		/// カード別称オリジナル
		/// </summary>
		public string originalAlias;
		/// <summary>
		/// カード別称
		/// </summary>
		public string currentAlias;
		/// <summary>
		/// カードの原作名
		/// </summary>
		public string realName;
		/// <summary>
		/// 初登場デジタライズ
		/// </summary>
		public string season;
		/// <summary>
		/// レアリティ
		/// </summary>
		public CardRarity rarity;
		/// <summary>
		/// 出現リーダー群
		/// </summary>
		public Side side;
		/// <summary>
		/// リーダー陣営
		/// </summary>
		public string alignment;
		/// <summary>
		/// A free-form string, like alignment. Neither is checked against a fixed set of values.
		/// </summary>
		public string affiliation;
		/// <summary>
		/// カードタイプ
		/// </summary>
		public CardType cardType;
		/// <summary>
		/// 種族
		/// </summary>
		public string species;
		/// <summary>
		/// コスチューム名
		/// </summary>
		public string costume;
		/// <summary>
		/// カードの対人戦対応情報
		/// </summary>
		public bool ready;
		/// <summary>
		/// カードがストーリーモード専用カードかどうか
		/// </summary>
		public bool storyOnly;
		/// <summary>
		/// カードがトークンカードかどうか
		/// </summary>
		public string token;
		/// <summary>
		/// カード発動先指定モード
		/// </summary>
		public string targetingMode;
		/// <summary>
		/// デジコスト
		/// </summary>
		public short cost;
		/// <summary>
		/// HP
		/// </summary>
		public int hp;
		/// <summary>
		/// ATK
		/// </summary>
		public int atk;
		/// <summary>
		/// カード生成禁止状態かどうか
		/// </summary>
		public bool generateBan;
		/// <summary>
		/// システム取引禁止であるかどうか
		/// </summary>
		public bool systemTradeBan;
		/// <summary>
		/// ブースター排出対象から除外されるかどうか
		/// </summary>
		public bool boosterBan;
		/// <summary>
		/// 絵師名
		/// </summary>
		public string artist;
		/// <summary>
		/// カードの対応状況
		/// </summary>
		public string progress;
		/// <summary>
		/// カードテストアリーナで使用可能か
		/// </summary>
		public bool cardTestArena;
		/// <summary>
		/// There is no parameterless constructor, so Newtonsoft.Json builds each row through this
		/// one and matches parameters to JSON keys by name. The field names are the keys, so
		/// renaming a field changes the expected master-data format. Every argument is stored as
		/// given with no asserts, so null strings and zero stats are accepted. cost is a short,
		/// which caps it at 32767.
		/// </summary>
		public CardData(CardName name, string originalAlias, string currentAlias, string realName, string season, CardRarity rarity, Side side, string alignment, string affiliation, CardType cardType, string species, string costume, bool ready, bool storyOnly, string token, string targetingMode, short cost, int hp, int atk, bool generateBan, bool systemTradeBan, bool boosterBan, string artist, string progress, bool cardTestArena)
		{
			this.name = name;
			this.originalAlias = originalAlias;
			this.currentAlias = currentAlias;
			this.realName = realName;
			this.season = season;
			this.rarity = rarity;
			this.side = side;
			this.alignment = alignment;
			this.affiliation = affiliation;
			this.cardType = cardType;
			this.species = species;
			this.costume = costume;
			this.ready = ready;
			this.storyOnly = storyOnly;
			this.token = token;
			this.targetingMode = targetingMode;
			this.cost = cost;
			this.hp = hp;
			this.atk = atk;
			this.generateBan = generateBan;
			this.systemTradeBan = systemTradeBan;
			this.boosterBan = boosterBan;
			this.artist = artist;
			this.progress = progress;
			this.cardTestArena = cardTestArena;
		}
	}
}
