using static ZenviRen.Data.DB;
using ZenviRen.UI.Shop;
using Melvezo;

namespace ZenviRen.UI.Modal
{
	
	/// <summary>
	/// CardPackData로 복사컨버팅해주는 클래스.
	/// 
	/// 랜덤박스를 Mail로 부터 보여주기위한 연동방식이 애매해서,
	/// 데이터 복사를 기반으로 변환하기로 하였다.
	/// </summary>
	public class RandomBoxCardPackDataConverter
	{
		public RandomBoxCardPackData RandomBoxCardPackData { get; private set; }
		
		private string key;

		public RandomBoxCardPackDataConverter(string key)
		{
			this.key = key;
			Convert();
		}
		

		/// <summary>
		/// Only the box key is copied, and every other RandomBoxCardPackData field keeps its
		/// default. The result is ready as soon as the constructor returns.
		/// </summary>
		private void Convert()
		{
			var result = new RandomBoxCardPackData();
			result.RandomBoxKey = this.key;
			RandomBoxCardPackData = result;
		}
	}
}
