/*
 * Plays leader voice clips through MasterAudio and picks the matching subtitle lines from leader
 * speech data. The playback methods and GetVoiceLength share one lookup: the leader name is mapped
 * through LeaderDataRepository.GetOriginalLeaderName, the sound module must report a voice for
 * that name, the MasterAudio group is named "{leader}_{voiceType}", and the variation at index is
 * used. The script methods look up the same mapped name in the speech repository, gate the line by
 * per-voice-type and per-duel-mode flags, and read the string array whose property name equals the
 * VoiceType name. Float results are clip lengths in seconds, with -1 meaning nothing was found or
 * played.
 */
using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using EvtaRel.Duel;
using Melvezo;
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Sirenix.Utilities;

namespace IxmeZa
{
	public static class VoiceHelper
	{
		/// <summary>
		/// The matching scene's line by the leader's feeling for the opponent: the line for its
		/// counterpart is the second.
		/// </summary>
		public static class EnterSpeechParam
		{
			public const int Love = 0;
			public const int HighLove = 1;
		}

		/// <summary>
		/// Each name is used in three places as a string: as the suffix of the MasterAudio group
		/// name, as a property name on LeaderSpeechData read by GetScript, and with an Allow prefix
		/// as a member of SpeechAvailabilityData read by CheckSpeechAvailability. Renaming a value
		/// breaks those lookups at run time, not at compile time.
		/// </summary>
		public enum VoiceType
		{
			AttackMove,
			CardSwitch,
			FinishingAttack,
			FirstShard,
			InsufficientShards,
			MatchingScene,
			MatchLoss,
			MatchWin,
			MaximumShards,
			ShardObtainA,
			ShardObtainB,
			ShardObtainC,
			StartOfTurn,
			UsingActionCard,
			CatchPhrase,
			General,
			Wild,
			ALL_OUT_ATTACK_ANNOUNCE,
			ALL_OUT_ATTACK_FINISH
		}

		/// <summary>
		/// Result of SelectFromVoicePool; LeaderName is already the mapped original name and
		/// VoiceIndex is zero-based, in the form PlayVoice and GetVoiceLength take as index.
		/// </summary>
		public class SelectedVoice
		{
			public string LeaderName;
			public VoiceType VoiceType;
			public int VoiceIndex;
		}

		/// <summary>
		/// Returns the clip length in seconds, not counting delay, or -1 when the leader has no
		/// voice, the group is absent or the chosen clip is null. For example leader "A" with
		/// StartOfTurn and index 2 plays variation 2 of group "A_StartOfTurn" by name; an index
		/// outside the group's variations, such as -1, falls through to the unnamed play below.
		/// </summary>
		public static float PlayVoice(string targetLeaderName, VoiceType voiceType, int index = 0, float delay = 0.0f)
		{
			var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			var soundModule = GameSystem.FindModule<SoundModule>();

			if(!soundModule.HasLeaderVoice(originalLeaderName))
			{
				return -1.0f;
			}

			var group = MasterAudio.GrabGroup($"{originalLeaderName}_{voiceType}", true);

			if(group == null)
			{
				return -1.0f;
			}

			// An in-range index plays that exact variation by name, so the returned length belongs
			// to the clip actually played.
			if(0 <= index && index < group.groupVariations.Count)
			{
				string variationName = group.groupVariations[index].name;
				MasterAudioGroup audioGroup = group;

				if(audioGroup.groupVariations[index].VarAudio.clip == null)
				{
					return -1.0f;
				}

				float length = audioGroup.groupVariations[index].VarAudio.clip.length;
				MasterAudio.PlaySound(audioGroup.name, 1.0f, null, delay, variationName, null);
				return length;
			}

			// A null variation name lets MasterAudio choose the variation by the group's own
			// settings; the length is then read from the variation it reports as acting.
			var clip = MasterAudio.PlaySound($"{originalLeaderName}_{voiceType}", 1.0f, null, delay, null, null);

			if(clip.ActingVariation.VarAudio.clip == null)
			{
				return -1.0f;
			}

			return clip.ActingVariation.VarAudio.clip.length;
		}

		/// <summary>
		/// Same result rules as PlayVoice, but a missing group triggers a preload of this leader's
		/// voices, and the previous voice is stopped before the new one starts. Playback goes
		/// through SoundModule.PlayVoiceAndTrack instead of calling MasterAudio directly.
		/// </summary>
		public static float PlayVoiceAnywhere(string targetLeaderName, VoiceType voiceType, int index = 0, float delay = 0.0f)
		{
			var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			var soundModule = GameSystem.FindModule<SoundModule>();

			if(!soundModule.HasLeaderVoice(originalLeaderName))
			{
				return -1.0f;
			}

			var group = MasterAudio.GrabGroup($"{originalLeaderName}_{voiceType}", false);

			if(group == null)
			{
				// Only one preload attempt is made; if the group is still absent afterwards the
				// method gives up with -1.
				soundModule.PreloadVoices(new List<string>() { originalLeaderName });
				group = MasterAudio.GrabGroup($"{originalLeaderName}_{voiceType}", true);

				if(group == null)
				{
					return -1.0f;
				}
			}

			// StopLastVoice runs only once the group is known to exist, so a failed lookup leaves
			// the current voice playing; a null clip at the index below still returns -1 after the
			// old voice has been stopped.
			soundModule.StopLastVoice();

			if(0 <= index && index < group.groupVariations.Count)
			{
				string variationName = group.groupVariations[index].name;
				MasterAudioGroup audioGroup = group;

				if(audioGroup.groupVariations[index].VarAudio.clip == null)
				{
					return -1.0f;
				}

				float length = audioGroup.groupVariations[index].VarAudio.clip.length;
				soundModule.PlayVoiceAndTrack(audioGroup.name, variationName, delay);
				return length;
			}

			var clip = soundModule.PlayVoiceAndTrack($"{originalLeaderName}_{voiceType}", null, delay);

			if(clip.ActingVariation.VarAudio.clip == null)
			{
				return -1.0f;
			}

			return clip.ActingVariation.VarAudio.clip.length;
		}

		/// <summary>
		/// Reads the length without playing. Unlike PlayVoice it has no fallback: an out-of-range
		/// index returns -1 instead of letting MasterAudio pick a variation.
		/// </summary>
		public static float GetVoiceLength(string targetLeaderName, VoiceType voiceType, int index = 0)
		{
			var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			var soundModule = GameSystem.FindModule<SoundModule>();

			if(!soundModule.HasLeaderVoice(originalLeaderName))
			{
				return -1.0f;
			}

			var group = MasterAudio.GrabGroup($"{originalLeaderName}_{voiceType}", true);

			if(group == null)
			{
				return -1.0f;
			}

			if(0 <= index && index < group.groupVariations.Count)
			{
				MasterAudioGroup audioGroup = group;

				if(audioGroup.groupVariations[index].VarAudio.clip == null)
				{
					return -1.0f;
				}

				float length = audioGroup.groupVariations[index].VarAudio.clip.length;
				return length;
			}
			else
			{
				return -1.0f;
			}
		}

		/// <summary>
		/// Select a valid voice from the voice pool of targetLeaderName.
		/// </summary>
		public static SelectedVoice SelectFromVoicePool(string targetLeaderName)
		{
			var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);

			if(!DB.LeaderSpeechDataRepository.LeaderSpeechData.TryGetValue(originalLeaderName, out var speechData))
			{
				return null;
			}

			if(speechData.SelectionVoiceTypes == null)
			{
				return null;
			}

			// Split treats the characters of ", " as separate separators, so commas and spaces
			// both divide entries and empty pieces are dropped; "StartOfTurn, CatchPhrase_2"
			// yields two entries.
			var splitVoiceTypeList = speechData.SelectionVoiceTypes.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

			if(splitVoiceTypeList.Length == 0)
			{
				return null;
			}

			// Random.Range with int arguments excludes the maximum, so each entry is equally
			// likely to be picked.
			var splitVoiceType = splitVoiceTypeList[UnityEngine.Random.Range(0, splitVoiceTypeList.Length)];

			var underscoreIndex = splitVoiceType.IndexOf('_');
			int voiceIndex = 0;

			// A suffix after the first underscore is a one-based variation number: "CatchPhrase_2"
			// gives "2", ToInt turns it into 2, and subtracting one stores VoiceIndex 1 with type
			// text "CatchPhrase". Without an underscore VoiceIndex stays 0.
			if(underscoreIndex != -1)
			{
				var strVoiceIndex = splitVoiceType.Substring(underscoreIndex + 1);
				voiceIndex = strVoiceIndex.ToInt(1) - 1;
				splitVoiceType = splitVoiceType.Substring(0, underscoreIndex);
			}

			var result = new SelectedVoice() { LeaderName = originalLeaderName, VoiceIndex = voiceIndex };

			// Enum.IsDefined on a string matches names exactly, case included; an unknown name is
			// logged and the whole selection returns null rather than a half-filled result.
			if(Enum.IsDefined(typeof(VoiceType), splitVoiceType))
			{
				result.VoiceType = (VoiceType)Enum.Parse(typeof(VoiceType), splitVoiceType);
			}
			else
			{
				Debug.LogErrorFormat("Reflection error: {0} not found.", splitVoiceType);
				return null;
			}

			return result;
		}

		/// <summary>
		/// Returns a subtitle line and, through soundIndex, the index used; a negative soundIndex
		/// asks for a random line. Any early return leaves soundIndex at -1 with an empty string.
		/// Checks run in order: speech data for the mapped leader, the voice type allowed by the
		/// template named in OptionKey, the duel mode allowed for this side, then a non-empty
		/// script array.
		/// </summary>
		public static string GetVoiceScript(string targetLeaderName, bool isMyLeader, VoiceType voiceType, DuelType duelType, ref int soundIndex)
		{
			// 사운드 인덱스가 초기화되지 않았다면 랜덤하게 출력한다.
			int initSoundIndex = soundIndex;

			// 반환되는 사운드 인덱스를 스탠다드 값으로 정비한다.
			soundIndex = -1;

			var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);

			if(!DB.LeaderSpeechDataRepository.LeaderSpeechData.TryGetValue(originalLeaderName, out var speechData))
			{
				return string.Empty;
			}

			// 음성 타입으로부터 사운드를 출력할 가능성을 획득한다.
			bool isAvailable = CheckSpeechAvailability(voiceType, speechData.OptionKey);

			// 사운드 출력 불가능시 빈 문자열을 반환한다.
			if(!isAvailable)
			{
				return string.Empty;
			}

			// 유효한 듀얼 타입의 유효성을 판단한다.
			bool isValidDuelType = CheckModeAvailability(duelType, isMyLeader);

			if(!isValidDuelType)
			{
				return string.Empty;
			}

			// 스크립트를 가져온다.
			var voiceScriptList = GetScript(originalLeaderName, voiceType);

			if(voiceScriptList == null || voiceScriptList.Length == 0)
			{
				return string.Empty;
			}

			// 평범하게 호출 혹은 개별 지정되지 않은 호출 
			int currentIndex = initSoundIndex < 0 ? UnityEngine.Random.Range(0, voiceScriptList.Length) : initSoundIndex % voiceScriptList.Length;
			string voiceScript = voiceScriptList[currentIndex];
			// A requested index wraps by modulo, so 5 with three scripts becomes 2, and 2 is what
			// the caller gets back; keeping it lets GetExactVoiceScript return the same line
			// later.
			soundIndex = currentIndex;
			return voiceScript;
		}

		/// <summary>
		/// 정확히 지정된 인덱스를 참조하여 히스토리 스크립트를 반환하는 함수.
		/// 사운드/모드 출력 가능 여부의 검수는 하지 않는다.
		/// </summary>
		public static string GetExactVoiceScript(string targetLeaderName, VoiceType voiceType, int soundIndex)
		{
			var originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);

			var voiceScriptList = GetScript(originalLeaderName, voiceType);

			if(voiceScriptList == null)
			{
				return null;
			}

			// soundIndex is used as given with no wrapping, so it has to lie within the array, as
			// an index previously returned by GetVoiceScript for the same leader and voice type
			// does.
			return voiceScriptList[soundIndex];
		}

		/// <summary>
		/// Converts the enum to its name so the string overload can look up the property of the
		/// same name.
		/// </summary>
		private static string[] GetScript(string originalLeaderName, VoiceType voiceType)
		{
			string strVoiceType = voiceType.ToString();
			return GetScript(originalLeaderName, strVoiceType);
		}

		private static string[] GetScript(string originalLeaderName, string voiceType)
		{
			// Reflection 을 이용하며, type 으로부터 추정해 낼 수 있는 프로퍼티 이름이 존재하지 않는 경우 null 을 반환한다.
			if(!DB.LeaderSpeechDataRepository.LeaderSpeechData.TryGetValue(originalLeaderName, out var speechData))
			{
				return null;
			}

			// When LeaderSpeechData has no public property with that exact name, GetProperty
			// returns null and the GetValue call throws; a property that is not a string[] fails
			// the cast. Both land in the catch, which logs and returns null.
			try
			{
				var fieldInfo = typeof(LeaderSpeechData).GetProperty(voiceType);
				var speechList = (string[])(fieldInfo.GetValue(speechData));
				return speechList;
			}
			catch(Exception exception)
			{
				Debug.LogError(exception);
				return null;
			}
		}

		/// <summary>
		/// Maps the duel type to a key in the stage option data and returns that entry's My flag
		/// for the player's own leader, otherwise its Opponent flag. Every DuelType not listed in
		/// the switch uses the "PvpMode" entry.
		/// </summary>
		public static bool CheckModeAvailability(DuelType duelType, bool isMyLeader)
		{
			var availabilityDict = DB.LeaderSpeechDataRepository.StageOptionData;
			string speechAvailabilityKey = null;

			switch(duelType)
			{
				case DuelType.OriginalStory:
					speechAvailabilityKey = "EventMode";
					break;
				case DuelType.SpecialMission:
					speechAvailabilityKey = "SpecialMission";
					break;
				case DuelType.Challenge:
					speechAvailabilityKey = "Arena";
					break;
				case DuelType.CampaignStage:
					speechAvailabilityKey = "Campaign";
					break;
				default:
					speechAvailabilityKey = "PvpMode";
					break;
			}

			return isMyLeader ? availabilityDict[speechAvailabilityKey].My : availabilityDict[speechAvailabilityKey].Opponent;
		}

		/// <summary>
		/// Builds the member name by prefixing Allow, so StartOfTurn becomes "AllowStartOfTurn",
		/// and reads it with GetMemberValue from the template selected by keyword. GetMember
		/// returns an empty array when no such member exists, and member[0] then throws, so each
		/// VoiceType checked here needs its Allow member.
		/// </summary>
		public static bool CheckSpeechAvailability(VoiceType voiceType, string keyword)
		{
			var availabilityTemplate = DB.LeaderSpeechDataRepository.SpeechAvailabilityTemplates[keyword];
			MemberInfo[] member = typeof(SpeechAvailabilityData).GetMember(voiceType.ToString().Insert(0, "Allow"));
			return (bool)member[0].GetMemberValue(availabilityTemplate);
		}
	}
}
