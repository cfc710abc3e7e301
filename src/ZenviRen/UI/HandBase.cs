using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.UI
{
	public abstract partial class HandBase : MonoBehaviour
	{
		/// <summary>
		/// Distance of each card from (CenterX, CenterY) along the fan arc.
		/// </summary>
		public float Radius
		{
			get { return radius; }
		}

		// 손패 전체 영역의 중심이 위치하는 각도
		public float CenterAngle
		{
			get { return centerAngle; }
			set { centerAngle = value; }
		}

		// 손패 전체 영역 최대치
		public float HandAngleMax
		{
			get { return handAngleMax; }
		}


		// 카드와 카드 사이의 최대 간격
		public float GapMaxAngle
		{
			get { return gapMaxAngle; }
		}


		public float CenterX
		{
			get
			{
				return centerX;
			}
		}

		public float CenterY
		{
			get
			{
				return centerY;
			}
		}

		/// <summary>
		/// Applied to X and Y of every hand card; Z stays 1.
		/// </summary>
		public float CardSpriteScale
		{
			get { return cardSpriteScale; }
		}

	}
}
