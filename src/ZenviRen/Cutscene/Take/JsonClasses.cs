/*
 * Defines the take types a cutscene script deserializes into, and how each one turns into shots on
 * a CutsceneController. Every take derives from TakeBase and implements CreateShots, which
 * receives the controller and the active DialogueBase. Most takes queue work through AddShot,
 * AddHold or AddYield, but DialogueSetting configures the dialogue immediately. Show branches on
 * the dialogue subtype (world map, battlefield or general), and Say branches on the number of
 * speeches. TakeBase supplies the shared text lookup: localization, user-name substitution and
 * optional format parameters set by Initialize.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Cutscene;
using ZenviRen.Cutscene.Take;
using static ZenviRen.Data.DB;
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

namespace ZenviRen.Cutscene.Take
{
  public class Speech : LocalizableText
  {
    [JsonProperty]
    public string Speaker;

    public Speech() : base(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage) { }

    /// <summary>
    /// Builds the key as prefix/Speaker. For example, prefix Cutscene and Speaker Hero give
    /// Cutscene/Hero.
    /// </summary>
    public override string GetCandidateKey(string prefix)
    {
      var candidateKey = string.Format("{0}/{1}", prefix, Speaker);
      return candidateKey;
    }
  }

  public abstract class TakeBase
  {
    /// <summary>
    /// Token in translated text that GetTranslatedText replaces with the user's name.
    /// </summary>
    const string USER_NAME_PREPIX = "_USER_NAME";

    string dialogueKey = null;
    /// <summary>
    /// Format arguments set by Initialize. While this is null, translated text is not passed
    /// through string.Format.
    /// </summary>
    string[] parameters = null;

    protected TakeBase() { }

    public void Initialize(string dialogueKey, string[] parameters)
    {
      this.dialogueKey = dialogueKey;
      this.parameters = parameters;
    }

    public abstract void CreateShots(CutsceneController controller, DialogueBase dialogue);

    /// <summary>
    /// Looks up localizeKey in the target language and treats a missing translation as empty. It
    /// then replaces every _USER_NAME with userName and, if parameters were set, fills {0}, {1} and
    /// so on. For example, "Hi _USER_NAME, {0}" with userName P1 and parameters ["3"] gives "Hi P1,
    /// 3". string.Format throws FormatException when the text references more placeholders than
    /// there are parameters.
    /// </summary>
    protected string GetTranslatedText(string localizeKey, string userName)
    {
      string text = LocalizationDataRepository.TranslateText(localizeKey, LocalizationDataRepository.TargetLanguage);
      text = text ?? string.Empty;
      text = text.Replace(USER_NAME_PREPIX, userName);
      if (parameters != null)
      {
        text = string.Format(KoreanFormatter.CurrentInfo, text, parameters);
      }
      return text;
    }

    /// <summary>
    /// By default a take has no localizable texts; Say overrides this with its speeches.
    /// </summary>
    public virtual LocalizableText[] GetLocalizables()
    {
      return null;
    }

    /// <summary>
    /// Takes are skippable unless overridden: Yield always returns false, and Show depends on ETC.
    /// </summary>
    public virtual bool IsSkippable()
    {
      return true;
    }
  }

  public class DialogueSetting : TakeBase
  {
    [JsonProperty]
    public bool FadeOutWhenSkipped = false;

    [JsonProperty]
    public bool UseDimStart = true;
    
    [JsonProperty]
    public bool UseDimEnd = true;

    public DialogueSetting()
    {
    }

    /// <summary>
    /// Unlike the other takes, this calls SetupDialogue right away while shots are being built,
    /// rather than queuing a shot.
    /// </summary>
    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      dialogue.SetupDialogue(this);
    }
  }

  public class Start : TakeBase
  {
    /// <summary>
    /// Stays true with the parameterless constructor; AdjustTakes passes the DialogueSetting flag
    /// instead.
    /// </summary>
    protected bool showDim = true;
    
    public Start() { }
    public Start(bool showDim)
    {
      this.showDim = showDim;
    }

    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      // The dim shot is only queued for world map dialogues.
      if (dialogue is WorldmapDialogue && showDim)
      {
        controller.AddShot(dialogue.ShowDim);
      }
    }
  }

  public class End : TakeBase
  {
    protected bool showDim = true;

    public End(){ }
    public End(bool showDim)
    {
      this.showDim = showDim;
    }

    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      // Every End hides all boxes. The dim is hidden only for world map dialogues with showDim
      // set.
      controller.AddShot(dialogue.HideBoxAll);
      if (dialogue is WorldmapDialogue && showDim)
      {
        controller.AddShot(dialogue.HideDim);
      }
    }
  }

  public class Yield : TakeBase
  {
    [JsonProperty]
    YieldType yieldType;

    public Yield()
    {
    }

    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      controller.AddYield(yieldType);
    }

    public override bool IsSkippable()
    {
      return false;
    }
  }

  public class Hold : TakeBase
  {
    public Hold()
    {
    }

    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      controller.AddHold();
    }
  }

  public class Show : TakeBase
  {
    /// <summary>
    /// Options handed as a dictionary to ApplyCustomBoxOptions.
    /// </summary>
    public class CustomOption
    {
      [JsonProperty]
      public bool UseFx = false;

      [JsonProperty]
      public List<bool> SelectedFxIndices = null;

      [JsonProperty]
      public bool UseGrayScale = false;
    }

    /// <summary>
    /// Comma-separated names. Each becomes a GetCharacters entry with a null value, while
    /// ImageCharacters entries keep their mapped value.
    /// </summary>
    [JsonProperty]
    public string CardCharacters;

    [JsonProperty]
    public Dictionary<string, string> ImageCharacters;

    [JsonProperty]
    public Dictionary<string, int> Indices;

    /// <summary>
    /// Comma-separated battlefield element names, read only by the battlefield branch. Names that
    /// match no switch case are ignored.
    /// </summary>
    [JsonProperty]
    public string ETC;

    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public CharacterBoxBackgroundType BackgroundType;

    [JsonProperty]
    public string BackgroundImagePath;

    /// <summary>
    /// Passed only to ShowLeader and ShowHUD.
    /// </summary>
    [JsonProperty]
    public bool Direct = false;

    [JsonProperty]
    public Dictionary<string, CustomOption> CustomOptions = null;

    public Show()
    {
    }

    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      // Dispatches on the runtime dialogue type. Anything that is neither a world map nor a
      // battlefield dialogue is cast to GeneralDialogue, and the cast throws InvalidCastException
      // for any other type.
      if (dialogue is WorldmapDialogue)
      {
        CreateShots(controller, (WorldmapDialogue)dialogue);
      }
      else if (dialogue is BattlefieldDialogue)
      {
        CreateShots(controller, (BattlefieldDialogue)dialogue);
      }
      else
      {
        CreateShots(controller, (GeneralDialogue)dialogue);
      }
    }

    private void CreateShots(CutsceneController controller, WorldmapDialogue dialogue)
    {
      // A missing Indices is replaced by an empty map. GetCharacters runs inside the shot, so the
      // characters are read when the shot plays, not when it is queued.
      var indices = Indices ?? new Dictionary<string, int>();
      controller.AddShot(() =>
      {
        dialogue.ChangeDefaultBoxBackgroundType(BackgroundType);
        dialogue.ShowBox(GetCharacters(), indices);
        if (BackgroundType == CharacterBoxBackgroundType.Image)
        {
          dialogue.ChangeBoxBackgroundToImageBackground(GetCharacters(), BackgroundImagePath);
        }
        dialogue.ApplyCustomBoxOptions(CustomOptions);
      });
    }
    private void CreateShots(CutsceneController controller, BattlefieldDialogue dialogue)
    {
      // Here the characters and ETC items are computed when the shot is queued and captured by the
      // lambda.
      var characters = GetCharacters();
      var indices = Indices ?? new Dictionary<string, int>();
      var etcItems = SplitETC();
      controller.AddShot(() =>
      {
        // The box is shown only when at least one character is named, so a Show with only ETC
        // reveals just battlefield elements.
        if (characters.Count > 0)
        {
          dialogue.ChangeDefaultBoxBackgroundType(BackgroundType);
          dialogue.ShowBox(characters, indices);
          if (BackgroundType == CharacterBoxBackgroundType.Image)
          {
            dialogue.ChangeBoxBackgroundToImageBackground(GetCharacters(), BackgroundImagePath);
          }
          dialogue.ApplyCustomBoxOptions(CustomOptions);
        }

        // Each ETC name maps to reveal calls. The first bool is true for the opponent side and
        // false for the player side, and ShowHUD's second bool selects the effect variant.
        foreach (var item in etcItems)
        {
          switch (item)
          {
            case "MyLeader":
              dialogue.ShowLeader(false, Direct);
              break;
            case "OpponentLeader":
              dialogue.ShowLeader(true, Direct);
              break;
            case "MyHUD":
              dialogue.ShowHUD(false, false, Direct);
              break;
            case "MyEffectHUD":
              dialogue.ShowHUD(false, true, Direct);
              break;
            case "OpponentHUD":
              dialogue.ShowHUD(true, false, Direct);
              break;
            case "OpponentEffectHUD":
              dialogue.ShowHUD(true, true, Direct);
              break;
            case "MyLifeGauge":
              dialogue.ShowLifeGauge(false);
              break;
            case "OpponentLifeGauge":
              dialogue.ShowLifeGauge(true);
              break;
            case "MyHand":
              dialogue.ShowHand();
              break;
            case "Battlefield":
              dialogue.ShowBattlefield(false);
              break;
            case "EffectBattlefield":
              dialogue.ShowBattlefield(true);
              break;
            case "Library":
              dialogue.ShowLibrary();
              break;
            case "MyResourceHud":
              dialogue.ShowResourceHud(false);
              break;
            case "OpponentResourceHud":
              dialogue.ShowResourceHud(true);
              break;
            // The wildcard reveals both leaders, both plain HUDs, the hand, the plain battlefield
            // and the library. It does not reveal life gauges, resource HUDs or effect variants.
            case "*":
              dialogue.ShowLeader(false, Direct);
              dialogue.ShowLeader(true, Direct);
              dialogue.ShowHUD(false, false, Direct);
              dialogue.ShowHUD(true, false, Direct);
              dialogue.ShowHand();
              dialogue.ShowBattlefield(false);
              dialogue.ShowLibrary();
              break;
          }
        }
      });
    }
    private void CreateShots(CutsceneController controller, GeneralDialogue dialogue)
    {
      var indices = Indices ?? new Dictionary<string, int>();
      controller.AddShot(() =>
      {
        dialogue.ChangeDefaultBoxBackgroundType(BackgroundType);
        dialogue.ShowBox(GetCharacters(), indices);
        if (BackgroundType == CharacterBoxBackgroundType.Image)
        {
          dialogue.ChangeBoxBackgroundToImageBackground(GetCharacters(), BackgroundImagePath);
        }
        dialogue.ApplyCustomBoxOptions(CustomOptions);
      });
    }

    /// <summary>
    /// Merges card names and image characters into one map. For example, CardCharacters "A, B" and
    /// ImageCharacters {C: "c.png"} give {A: null, B: null, C: "c.png"}. Card names are trimmed,
    /// and a name that appears twice or in both sources makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public Dictionary<string, string> GetCharacters()
    {
      var cardCharacters = CardCharacters ?? string.Empty;
      var imageCharacters = ImageCharacters ?? new Dictionary<string, string>();

      var splitto = cardCharacters.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      var characters = new Dictionary<string, string>();
      foreach (var item in splitto)
      {
        characters.Add(item.Trim(), null);
      }

      foreach (var item in imageCharacters)
      {
        characters.Add(item.Key, item.Value);
      }

      return characters;
    }

    private string[] SplitETC()
    {
      var etc = ETC ?? string.Empty;
      // Entries are trimmed, so "MyHand, Library" matches both switch cases.
      return etc.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray();
    }

    public override bool IsSkippable()
    {
      // A Show is skippable only when it reveals no battlefield elements.
      return string.IsNullOrEmpty(ETC);
    }
  }

  public class Say : TakeBase
  {
    [JsonProperty]
    public List<Speech> Speeches;

    [JsonProperty]
    public float Duration;

    public Say()
    {
    }

    public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
    {
      // Exactly one speech takes the per-line path; zero or several speeches go to
      // CreateMultipleSpeaker. Speeches must not be null.
      if (Speeches.Count == 1)
      {
        CreateSingleSpeaker(controller, dialogue);
      }
      else
      {
        CreateMultipleSpeaker(controller, dialogue);
      }
    }

    private void CreateSingleSpeaker(CutsceneController controller, DialogueBase dialogue)
    {
      var speech = Speeches.First();
      // Text is translated when the shots are built and split on '|', so each line gets its own
      // open, wait and close shots. For example, "Hi|Bye" with Duration 0 queues open Hi, hold,
      // close, open Bye, hold, close.
      var text = GetTranslatedText(speech.LocalizeKey, controller.GetUserName());
      var lines = text.Split('|');

      foreach (var line in lines)
      {
        // The second delegate calls SkipTextAnimation for the same speaker.
        controller.AddShot(() => dialogue.OpenSpeechBubble(speech.Speaker, line),
            () => dialogue.SkipTextAnimation(speech.Speaker));

        // A zero or negative Duration waits through AddHold; a positive one queues a timed wait
        // instead.
        if (Duration <= 0)
        {
          controller.AddHold();
        }
        else
        {
          controller.AddShot(() =>
          {
            // Lock and Free use the same key string, so the delayed call after Duration releases
            // exactly this lock. The tween is registered with the controller through
            // AddToTweenKeeper.
            CutsceneController.Lock("Take.Say.CreateSingleSpeaker");
            var tween = DOVirtualEx.DelayedCallFix(Duration, () => CutsceneController.Free("Take.Say.CreateSingleSpeaker"), false);
            controller.AddToTweenKeeper(tween);
          }, null);
        }

        controller.AddShot(() => dialogue.CloseSpeechBubble(speech.Speaker));
      }
    }

    private void CreateMultipleSpeaker(CutsceneController controller, DialogueBase dialogue)
    {
      // All bubbles open in one shot with their full text. Unlike the single-speaker path, the
      // text is translated when the shot runs and '|' is not split.
      controller.AddShot(() =>
      {
        foreach (var speech in Speeches)
        {
          dialogue.OpenSpeechBubble(speech.Speaker, GetTranslatedText(speech.LocalizeKey, controller.GetUserName()));
        }
      }, () =>
      {
        foreach (var speech in Speeches)
        {
          dialogue.SkipTextAnimation(speech.Speaker);
        }
      });

      if (Duration <= 0)
      {
        controller.AddHold();
      }
      else
      {
        controller.AddShot(() =>
        {
          CutsceneController.Lock("Take.Say.CreateMultipleSpeaker");
          var tween = DOVirtualEx.DelayedCallFix(Duration, () => CutsceneController.Free("Take.Say.CreateMultipleSpeaker"), false);
          controller.AddToTweenKeeper(tween);
        }, null);
      }

      // All bubbles close together in one shot after the wait.
      controller.AddShot(() =>
      {
        foreach (var speech in Speeches)
        {
          dialogue.CloseSpeechBubble(speech.Speaker);
        }
      }, null);
    }

    public override LocalizableText[] GetLocalizables()
    {
      // Copies Speeches element by element into a LocalizableText array.
      var speeches = new LocalizableText[Speeches.Count];
      for (int i = 0; i < Speeches.Count; ++i)
      {
        speeches[i] = Speeches[i];
      }

      return speeches;
    }
  }
}
