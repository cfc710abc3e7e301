/*
 * Loads, saves and post-processes cutscene take lists, and reads the per-stage dialogue text map.
 * Take lists go to and from JSON with TypeHandlingConverter<TakeBase> passed for the abstract
 * element type, either from a bundled resource path or from a raw string. The stage dialogue text
 * is a flat string-to-string map. AdjustTakes wraps a loaded list in a Start and an End take, with
 * dim flags taken from a leading DialogueSetting.
 */
using ZenviRen.Cutscene.Take;
using static ZenviRen.Data.DB;
using EvtaRel;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.Cutscene
{
  public static class DialougeFactory
  {
    private const string DIALOGUE_RESOURCES_PATH = "Data/Scenario/Stage";
    private const string DIALOGUE_PREFIX = "Dialogue_";

    public static List<TakeBase> CreateTakes(string jsonPath)
    {
      var takes = BundleResources.LoadJson<List<TakeBase>>(jsonPath, new TypeHandlingConverter<TakeBase>());
      return takes;
    }

    public static Dictionary<string, string> DialoguesJsonParse(int stageID)
    {
      // Reads Data/Scenario/Stage/Dialogue_<stageID>, for example Dialogue_12 for stage 12. An
      // empty text yields an empty map without calling the deserializer.
      string dialogueText = BundleResources.LoadEncodedText(UnityPath.UnityCombine(DIALOGUE_RESOURCES_PATH, DIALOGUE_PREFIX + stageID));
      if(dialogueText.IsNullOrEmpty())
      {
        return new Dictionary<string, string>();
      }
      return JsonConvert.DeserializeObject<Dictionary<string, string>>(dialogueText);

    }

    public static List<TakeBase> CreateTakesWithJsonString(string jsonString)
    {
      var takes = JsonConvert.DeserializeObject<List<TakeBase>>(jsonString, new TypeHandlingConverter<TakeBase>());
      return takes;
    }

    public static void WriteTakesAsFile(List<TakeBase> takes, string jsonPath)
    {
      var jsonString = GetJsonStringFromTakes(takes);

      // The .json extension is appended here, so jsonPath is given without it.
      ResourcesEx.SaveTextFile($"{jsonPath}.json", jsonString);
    }

    public static string GetJsonStringFromTakes(List<TakeBase> takes)
    {
      var setting = new JsonSerializerSettings();
      // Null fields are left out and Formatting.None writes everything on one line.
      setting.NullValueHandling = NullValueHandling.Ignore;
      return JsonConvert.SerializeObject(takes, Formatting.None, new TypeHandlingConverter<TakeBase>(setting));
    }

    public static List<TakeBase> AdjustTakes(List<TakeBase> takes)
    {
      // Both dim flags default to true and are only overridden when the first take is a
      // DialogueSetting. That setting take is still copied into the output list.
      bool isStartDimming = true;
      bool isEndDimming = true;
      if (takes.Count > 0)
      {
        if (takes[0] is DialogueSetting stetting)
        {
          isStartDimming = stetting.UseDimStart;
          isEndDimming = stetting.UseDimEnd;
        }
      }


      var newTakes = new List<TakeBase>(takes.Count);
      newTakes.Add(new Start(isStartDimming));
      takes.Add(new End());
      // After End is appended to takes, Count - 1 equals the original count, so the loop copies
      // exactly the original entries. For example, [DialogueSetting, Say] becomes [Start,
      // DialogueSetting, Say, End].
      for (int i = 0; i < takes.Count - 1; ++i)
      {
        var take = takes[i];
        newTakes.Add(take);
      }
      newTakes.Add(new End(isEndDimming));
      return newTakes;
    }
  }
}
