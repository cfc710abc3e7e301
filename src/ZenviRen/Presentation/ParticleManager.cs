/*
 * Fades a group of child particles in and out. Awake collects the materials. When UiParticles
 * children exist, it also adds a SetPropertyGraphic to each one, which is what receives the alpha.
 * Update moves passedTime up while appearing and down while disappearing. Each step it sets alpha
 * to (passedTime/FadeDuration)² on the graphics' _TintColor. PlayDisappearence and Destroy switch
 * direction and can shorten the fade.
 */
namespace ZenviRen.Presentation
{
	using Sirenix.OdinInspector;
	using UiParticles;
	using UnityEngine;

	public partial class ParticleManager : MonoBehaviour
	{
		private void Awake()
		{
			UiParticles[] uiParticles = GetComponentsInChildren<UiParticles>();

			if (uiParticles.Length > 0)
			{
				//UI Particles 사용시
				foreach (var particle in uiParticles)
				{
					materialList.Add(particle.material);
					graphicList.Add(particle.gameObject.AddComponent<SetPropertyGraphic>());
				}
			}
			else
			{
				//MeshRenderer 사용시
				Renderer[] renderers = GetComponentsInChildren<Renderer>();
				foreach (var renderer in renderers)
				{
					materialList.Add(renderer.material);
				}
			}

			// The RGB values stay at 0.5 grey; only the alpha is changed later.
			tintColor = new Color(0.5f, 0.5f, 0.5f, 0f);

			//초기 알파값 0으로 설정하기
			SetParticleAlpha(0);

			// Starts fading in at once after Awake.
			currentState = State.Appear;
		}

		public void PlayAppearence()
		{
			currentState = State.Appear;
		}

		/// <param name="fadeDuration">페이드 아웃 시간</param>
		public void PlayDisappearence(float? fadeDuration = null)
		{
			if (fadeDuration != null)
			{
				FadeDuration = fadeDuration.Value;
			}

			// Clamping makes the fade-out start from the level reached so far, so an unfinished
			// fade-in is reversed from where it stopped.
			if (passedTime > FadeDuration)
			{
				passedTime = FadeDuration;
			}

			currentState = State.Disappear;
		}

		/// <param name="fadeDuration">페이드 아웃 시간</param>
		public void Destroy(float? fadeDuration = null)
		{
			PlayDisappearence(fadeDuration);
			// passedTime is now the remaining fade-out time. With FadeDuration 1 and passedTime
			// 0.4, the object is destroyed after 0.4 s.
			Destroy(gameObject, passedTime);
		}

		private void Update()
		{
			switch (currentState)
			{
				case State.Appear:
					if (passedTime < FadeDuration)
					{
						passedTime += Time.deltaTime;
						SetParticleAlpha(GetCurrentAlpha());
					}

					break;
				case State.Disappear:
					if (passedTime > 0)
					{
						passedTime -= Time.deltaTime;
						SetParticleAlpha(GetCurrentAlpha());
					}

					break;
				default:
					Debug.LogError("비정상적인 상태에 도달했습니다");
					break;
			}
		}

		private float GetCurrentAlpha()
		{
			// Quadratic ease: halfway through a 1 s fade gives 0.25. passedTime can overshoot by
			// one frame either way, and snapping turns a ratio above 1 into 1 and a small negative
			// one into 0.
			var alpha = (float) System.Math.Pow(passedTime / FadeDuration, 2);

			//시작에서 약간씩 깜빡이는거 생김
			if (alpha > 0.99f || alpha < 0.01f)
			{
				//((0.5f 초과)면 1, (0.5f 미만) 0을 반환)
				alpha = alpha > 0.5f ? 1 : 0;
			}

			return alpha;
		}

		//Particle의 Alpha값을 변경
		private void SetParticleAlpha(float alpha)
		{
			foreach (var graphic in graphicList)
			{
				tintColor.a = alpha;
				graphic.SetColor("_TintColor", tintColor);
			}
		}

		[Button]
		public void AppearDebug()
		{
			PlayAppearence();
		}

		[Button]
		public void DisappearDebug()
		{
			PlayDisappearence();
		}
	}
}
