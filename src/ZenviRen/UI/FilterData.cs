/*
 * Holds one set of card filter settings. It has a copy constructor that copies all eight
 * properties, and a None value meaning no filtering. In None every bitmask field is int.MaxValue,
 * which sets bits 0 to 30. CardType is 7, the all-types mask of CardFilterCardTypeGroup's first
 * toggle.
 */
namespace ZenviRen.UI
{
    public class FilterData
    {
        public FilterData()
        {
        }

        /// <summary>
        /// Passing null throws NullReferenceException at the first property read.
        /// </summary>
        public FilterData(FilterData filterData)
        {
            this.UseFilter = filterData.UseFilter;
            this.CardName = filterData.CardName;
            this.Cost = filterData.Cost;
            this.Rarity = filterData.Rarity;
            this.Level = filterData.Level;
            this.CardType = filterData.CardType;
            this.Ability = filterData.Ability;
            this.Season = filterData.Season;
        }

        public bool UseFilter { get; set; }
        public string CardName { get; set; }
        public int Cost { get; set; }
        public int Rarity { get; set; }
        public int Level { get; set; }
        public int CardType { get; set; }
        public int Ability { get; set; }
        public int Season { get; set; }

        /// <summary>
        /// Each read builds a new instance, so a caller can change the result without affecting
        /// later reads.
        /// </summary>
        public static FilterData None
        {
            get
            {
                var data = new FilterData();
                data.UseFilter = false;
                data.CardName = string.Empty;
                data.Cost = int.MaxValue;
                data.Rarity = int.MaxValue;
                data.Level = int.MaxValue;
                data.CardType = 7;
                data.Ability = int.MaxValue;
                data.Season = int.MaxValue;

                return data;
            }
        }
    }
}
