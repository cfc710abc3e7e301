/*
 * Holds a localization key and its text for Json.NET; the prefix given to the constructor is kept
 * in a field that is excluded from serialization.
 */
using Newtonsoft.Json;

namespace ZenviRen
{
	public class LocalizableText
	{
	    [JsonIgnore] private readonly string localizationPrefix;

	    [JsonProperty]
		public string LocalizeKey { get; set; }

        [JsonProperty]
		public string Text;

		public LocalizableText(string localizationPrefix, ZenviRen.Localization.Language
				defaultLanguage)
		{
			this.localizationPrefix = localizationPrefix;
		}

	    /// <summary>
	    /// Returns the prefix unchanged unless a subclass overrides it.
	    /// </summary>
	    public virtual string GetCandidateKey(string prefix)
	    {
	        return prefix;
	    }

	    public void SetLocalize(string localizeKey, string localizeValue)
	    {
	        this.LocalizeKey = localizeKey;
	        this.Text = localizeValue;
	    }
	}
}
