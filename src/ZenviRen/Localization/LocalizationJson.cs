/*
 * Json.NET data holder with one string per language plus Version, Comment, Feature and SortOrder
 * strings; every property is a plain auto-property, and serialization matches them by name.
 */
using System;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Localization
{
	public class LocalizationJson
	{
		public string English { get; set; }
		public string Korean { get; set; }
		public string Traditional_Chinese { get; set; }
		public string Simplified_Chinese { get; set; }
		public string Japanese { get; set; }
		public string German { get; set; }
		public string Spanish { get; set; }
		public string French { get; set; }
		public string Thai { get; set; }
		public string Portuguese { get; set; }

		public string Version { get; set; }
		public string Comment { get; set; }
		public string Feature { get; set; }
		public string SortOrder { get; set; }
	}
}
