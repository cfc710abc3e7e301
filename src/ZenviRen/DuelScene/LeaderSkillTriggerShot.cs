/*
 * Two trigger messages naming a target player; the common leader-skill effect may also carry an
 * optional color.
 */
namespace ZenviRen.DuelScene
{
	using ZenviRen.Presentation;
	using EvtaRel;
	using UnityEngine;
	
	public class PlayCommonLeaderSkillEffectMessage : TriggerPresentationMessageBase
	{
		public PlayerNo TargetPlayer;
		public Color? EffectColor;
	}
	
	public class PlayResourceGlowEffectMessage : TriggerPresentationMessageBase
	{
		public PlayerNo TargetPlayer;
	}
}
