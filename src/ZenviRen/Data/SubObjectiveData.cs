using System.Linq;

namespace ZenviRen.Data
{
    /// <summary>
    /// A sub-objective of a stage: the SubObjectiveBase type that checks it (Type, a class name in
    /// that type's namespace), its numbers and the localization key of its text, which takes the
    /// numbers as format arguments.
    /// </summary>
    public class SubObjectiveData
    {
        public int SubObjectiveID;
        public int StageID;
        public string Type;
        public string DescKey;
        public int[] Values = new int[0];

        public int[] GetValues()
        {
            return Values;
        }

        public string GetText()
        {
            return string.Format(DB.LocalizationDataRepository.TranslateText(DescKey) ?? DescKey, Values.Cast<object>().ToArray());
        }
    }
}
