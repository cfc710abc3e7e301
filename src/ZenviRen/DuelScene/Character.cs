/*
 * Drives the on-screen presentation of one duel card. Initialize binds the card data, sets up the
 * figure, gradient and text popup, spawns a pooled stat gauge, and tints enemy figures.
 * PlayAppearance or AppearImmediately then shows the image, and both end in OnCompleteAppear,
 * which marks the character as appeared and starts the idle animation. During combat, the damage,
 * danger, attack-ready, synergy and glow methods spawn pooled effects under the billboard and pass
 * stat values to the gauge. PlayDisappearance releases tracked objects, the gauge and particles,
 * then destroys the GameObject, so Initialize must run before any gauge setter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using ZenviRen.DuelScene;
using ZenviRen.CommonTools;
using ZenviRen;
using EvtaRel;
using IxmeZa;
using EvtaRel.Duel;
using ZenviRen.Sound;

namespace ZenviRen.DuelScene
{
    public partial class Character : MonoBehaviour
    {
        public CharacterGradient Gradient { get { return gradient; } }
        public CharacterFigure Figure { get { return figure; } }
        public RectTransform BillboardTransform { get { return billboardTransform; } }


        [UnityHandler]
        void Awake()
        {
            // Registered with GameSystem for the object's lifetime; OnDestroy unregisters it, so
            // each Awake is paired with one unregister.
            GameSystem.RegisterObject(this);
        }

        [UnityHandler]
        void OnDestroy()
        {
            // The figure is cleared before unregistering on every destroy, including the one that
            // PlayDisappearance schedules.
            Figure.Clear();
            GameSystem.UnregisterObject(this);
        }

        /// <summary>
        /// The slot's Column is cast to MusicLane when lane sounds play, and those sounds are
        /// skipped while Slot is null.
        /// </summary>
        public Slot Slot { get; set; }

        /// <summary>
        /// Selection state is read from the figure's glow and not stored separately, so it follows
        /// TurnOnSelectedGlow and TurnOffSelectedGlow.
        /// </summary>
        public bool IsSelected { get { return Figure.SelectedGlowActive; } }
        public Transform CharacterCenterTransform { get { return Figure.Transform; } }

        public Transform FigureTransform { get { return Figure.Transform; } }
        public Transform FigureImageTransform { get { return Figure.Image.transform; } }
        /// <summary>
        /// The part of the figure that a weapon effect turns: the figure's image.
        /// </summary>
        public Transform WeaponTransform { get { return Figure.Image.transform; } }

        public Transform GaugeTransform { get { return gauge.transform; } }
        /// <summary>
        /// Falls back to the world origin when no gauge has been spawned, as before Initialize
        /// runs.
        /// </summary>
        public Vector3 UICenterPosition { get { return gauge == null ? Vector3.zero : gauge.CenterTransform.position; } }

        /// <summary>
        /// Set by Initialize and replaceable through SetCardDesc.
        /// </summary>
        public CardDesc Card { get; private set; }
        /// <summary>
        /// Becomes true only in OnCompleteAppear and is never reset here.
        /// </summary>
        public bool IsAppear { get; private set; }
        public RecruitOption Option { get; set; }

		//--------------------------------------------------------------------------------------------------------------
		//  Set Data

		public void Initialize(CardDesc card, bool isMine, bool useMask = false, bool disableUI = false)
        {
            // PlayAppearance reads this later to decide whether to schedule Figure.ApplyMask.
            useMaskForCampaign = useMask;

            Card = card;
            // Order matters: the gradient is initialized with the figure's image, so the figure
            // must be set up from the card name first.
            Figure.Initialize(card.Name);
            Gradient.Initialize(Figure.Image);
            textPopup.Initialize();

            // The gauge is spawned even when disableUI is true; it is only deactivated, so the
            // stat setters still have a gauge to write to.
            InitializeGaugue(disableUI);

            // Assigns the camera found by the name GameCamera as this character's canvas camera.
            canvas.worldCamera = GameObjectEx.Find<Camera>("GameCamera");

            // Friendly characters keep the default gradient; only opponents get the Enemy one.
            if (!isMine)
                Gradient.TurnOn(GradientType.Enemy);
        }

        void InitializeGaugue(bool disableUI)
        {
            // The gauge comes from the effect pool, parented to characterGaugePivot, and
            // DespawnGauge later returns it to that pool instead of destroying it.
            var pre = EffectPrefabPool.Spawn("Prefabs/UI/CharacterGauge_v4", characterGaugePivot);
            gauge = pre.GetComponent<CharacterGaugeV4>();
            gauge.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            gauge.transform.localRotation = Quaternion.identity;
            // Position, rotation and scale are set explicitly after spawning; a uniform 0.01 scale
            // turns 200 units of the prefab into 2 units under the pivot.
            gauge.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            if (disableUI){
                gauge.gameObject.SetActive(false);
            }
        }


        //--------------------------------------------------------------------------------------------------------------
        //  Appear

        public void PlayAppearance(CharacterAppear appearData, bool playSound = true)
        {
			//------ init variable

			float duration = appearData.Duration;
            // The delay postpones the material sweep, and half of it times the campaign mask: a
            // delay of 0.6 applies the mask at 0.3 seconds.
            float delay = appearData.Delay;
            var ease = appearData.SweepEase;

            // create sequence

            var sequnce = DOTween.Sequence();

            // appear character model
            Figure.Image.SetActive(true);

            //appear effect

            if (appearData.HasEffect())
            {
                // sometime effect path is not a prefab path
                var effectName = appearData.Effect.Split('.')[0];
                // Only the part before the first dot is used as the effect name, so an effect
                // string of "Fx.prefab" plays "Fx", while a string with no dot is used whole.
                EffectTool.PlayOnce(effectName, this.transform.position, Quaternion.identity);
            }

            // Without a material the sequence holds no tween, so OnCompleteAppear runs from its
            // callback without waiting for the duration.
            if (appearData.HasMaterial())
            {
                // Appear animation
                var appearTween = PlayAppearMaterial(appearData.Material, duration).SetEase(ease).SetDelay(delay);
                sequnce.Append(appearTween);
            }
            if(useMaskForCampaign)
            {
                // The mask call is scheduled on its own, alongside the sequence, and does not wait
                // for the material sweep.
                Holder.Add(DOVirtualEx.DelayedCallFix(delay / 2.0f, () =>
                {
                    Figure.ApplyMask();
                }));
            }


            // Appended last so the character counts as appeared only after the material sweep,
            // including its delay, has finished.
            sequnce.AppendCallbackFix(OnCompleteAppear);
            Holder.Add(sequnce);
            if(playSound)
                PlaySoundByLaneAndForget("Bf_Stage_Appear");
        }

        public void AppearImmediately()
        {
            // Skips the sweep, effect and sound but reaches the same completion state as
            // PlayAppearance.
            Figure.Image.SetActive(true);

            OnCompleteAppear();
        }

        Tween PlayAppearMaterial(string materialName, float duration)
        {
            var mat = IxmeZa.BundleResources.Load<Material>(materialName);
            // A copy of the bundle material is assigned, so tweening its _Slide property does not
            // alter the shared asset.
            Figure.Image.material = new Material(mat);

            // _Slide runs from 0 to 1.1 over the duration, and the default material is restored
            // when the tween completes.
            var tween = Figure.CreateMaterialPropertyTween(0.0f, 1.1f, duration, "_Slide");
            return tween.OnComplete(() =>
            {
                Figure.Image.material = Figure.DefaultImageMaterial;
            });
        }

        public void OnCompleteAppear()
        {
            IsAppear = true;
            // The idle animation starts only above low graphics quality; lower settings leave the
            // figure static.
            if (GraphicsConfig.BelowNormalQuality == false)
            {
                Figure.StartIdleAnimation();
            }

            Gradient.Refresh();
        }

        //--------------------------------------------------------------------------------------------------------------
        //  Disappear

        public void PlayDisappearance(bool playPresentation = true)
        {
            // The image is hidden first; tracked objects, the gauge and both effect groups are
            // then released before the GameObject is destroyed.
            Figure.Image.SetActive(false);

            DespawnAndDestroyObjects();
            DespawnGauge();
            // Danger particles fade over 2.1 seconds, while the attack-ready pair is stopped with
            // zero fade.
            StopDangerEffect(2.1f);
            StopAttackReadyFireEffect();

            var sequence = DOTween.Sequence();
            // Destroy is the sequence's only callback. With playPresentation false it has no
            // delay; otherwise it waits the time returned by Figure.PlayDestroy.
            sequence.AppendCallbackFix(() =>
            {
                Destroy(gameObject);
            });

            if (playPresentation)
            {
                float delay = Figure.PlayDestroy();
                sequence.SetDelay(delay);
                PlaySoundByLaneAndForget("Bf_Combat_Destroy");
            }
            
            Holder.Add(sequence);
        }
        void PlaySoundByLaneAndForget(string soundName)
        {
            // The sound is skipped silently when no sound module is registered or the character
            // has no slot.
            var soundModule = GameSystem.FindModule<SoundModule>();
            if (soundModule == null || Slot == null)
                return;

            // The slot column maps straight to a lane by casting, so column 2 becomes MusicLane
            // value 2.
            MusicLane lane = (MusicLane)Slot.Column;
            soundModule.PlaySoundByLaneAndForget(soundName, lane);
        }

        public void DespawnAndDestroyObjects()
        {
            // Both lists are drained from the end, so objects are released in reverse order of
            // registration, and the destroy list is emptied before the despawn list.
            while (ToDestroyObjects.Count != 0)
            {
				Destroy(ToDestroyObjects.RemoveLast());
			}
            while (ToDespawnObjects.Count != 0)
                EffectPrefabPool.Despawn(ToDespawnObjects.RemoveLast());
        }

        void DespawnGauge()
        {
            if (gauge != null)
            {
                // The gauge is reactivated before despawning, so one hidden by disableUI goes back
                // to the pool active; its values are cleared afterwards.
                gauge.gameObject.SetActive(true);
                EffectPrefabPool.Despawn(gauge.gameObject);
                gauge.ClearValues();
            }
        }
        //--------------------------------------------------------------------------------------------------------------
        //  Action

        public void ShowSynergyBonus(int powerBonus, int lifeBonus)
        {
            textPopup.ShowSynergyBonus(powerBonus, lifeBonus);
        }

        public Tween PlayDamageShake_Armadillo()
        {
            //반사 이펙트

            DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_Armadillo_ReflectStart", FigureImageTransform);

            List<TargetInfo> targetInfoList = new List<TargetInfo>();
            // Logs the armadillo trigger with an empty target list before the shake starts.
            string intro = global::ZenviRen.DuelScene.BattleLogFactory.Trigger("ArmadilloAntonioRodriguez", targetInfoList);
            new ShowBattleLog(intro).Dispatch();
            
            // Uses a fixed shake of 0.4 seconds, strength 0.1 and vibrato 60, where
            // PlayDamageShake reads these values from the hit data.
            return Figure.RequestShake(0.4f, 0.1f, 60);
        }

        Tween PlayDamageShake(CharacterHitData hitData)
        {
            return Figure.RequestShake(hitData.Duration, hitData.ShakeStrength, hitData.ShakeVibrato);
        }

        Tween PlayDamageColorBlink(CharacterHitData hitData)
        {
            // 탈진 카드의 연출 요구로 탈진 이미지면 깜빡임 연출 스킵
            if (Gradient.IsCurrent(GradientType.Exhausted))
                return null;

            return Figure.CreateDamagedColorBlink(hitData.Duration);
        }

        void PlayDamagePopup(int damage)
        {
            textPopup.PopupText(damage.ToString());
        }




        public void PlayDamaged(CharacterHitData hitData, int damage)
        {
            // Zero damage shows no number, but the figure still shakes and blinks.
            if(damage != 0)
                PlayDamagePopup(damage);
            Holder.Add(PlayDamageShake(hitData));
            Holder.Add(PlayDamageColorBlink(hitData));

        }
        public void SetDangerEffect(bool isMyCharacter)
        {
            // Guarded by dangeEffectActivate, so repeated calls spawn no extra particles until
            // StopDangerEffect clears the flag.
            if(dangeEffectActivate == false)
            {
                // Opponents get the plain effects and own characters the blue variants; each comes
                // as a back part and a front part.
                string effectPath = isMyCharacter == false ? "Prefabs/FX/Fx_Duel_Concentration_Simple" : "Prefabs/FX/Fx_Duel_Concentration_Simple_blue";
                string effectPathFront = isMyCharacter == false ? "Prefabs/FX/Fx_Duel_Concentration_Simple_Front" : "Prefabs/FX/Fx_Duel_Concentration_Simple_blue_Front";

                dangerParticle = EffectPrefabPool.Spawn(effectPath, billboardTransform);
                dangerParticleFront = EffectPrefabPool.Spawn(effectPathFront, billboardTransform);

                // 순서가 바뀌지 않도록 주의
                dangerParticle.transform.SetAsFirstSibling();
                // The back particle becomes the first sibling, drawn behind everything, and the
                // front one sits right after the child named Figure, so it draws over the figure.
                dangerParticleFront.transform.SetSiblingIndex(billboardTransform.FindChildByName("Figure").GetSiblingIndex() +1);

                AppearDangeEffect(dangerParticle);
                AppearDangeEffect(dangerParticleFront);

                dangeEffectActivate = true;
            }
        }

        public void StopDangerEffect(float? fadeDuration = null)
        {
            if(dangeEffectActivate)
            {
                StopParticleEffect(dangerParticle, fadeDuration);
                StopParticleEffect(dangerParticleFront, fadeDuration);
                dangeEffectActivate = false;
            }
        }

        public void SetAttackReadyFireEffect(bool isMine)
        {
            string effectPath = isMine == false ? "Prefabs/FX/Fx_Duel_Concentration_Simple" : "Prefabs/FX/Fx_Duel_Concentration_Simple_blue";
            string effectPathFront = isMine == false ? "Prefabs/FX/Fx_Duel_Concentration_Simple_Front" : "Prefabs/FX/Fx_Duel_Concentration_Simple_blue_Front";

            attackReadyFire = EffectPrefabPool.Spawn(effectPath, BillboardTransform);
            attackReadyFireFront = EffectPrefabPool.Spawn(effectPathFront, BillboardTransform);
            
            attackReadyFire.transform.SetAsFirstSibling();
            // The front particle is placed directly after Figure.Transform, found through the
            // figure rather than by child name.
            attackReadyFireFront.transform.SetSiblingIndex(Figure.Transform.GetSiblingIndex() +1);

            var paticle1 = attackReadyFire.GetComponent<ParticleManager>();
            if (paticle1 != null)
            {
                paticle1.PlayAppearence();
            }
            var particle2 = attackReadyFireFront.GetComponent<ParticleManager>();
            if (particle2 != null){
                particle2.PlayAppearence();
            }

          
          


            // The flag lets StopAttackReadyFireEffect act only when the pair has been started.
            isAttackReadyFireActive = true;
        }
        public void StopAttackReadyFireEffect(float? fadeDuration = null)
        {
            if(isAttackReadyFireActive == true)
            {
                StopParticleEffect(attackReadyFire, 0.0f);
                StopParticleEffect(attackReadyFireFront, 0.0f);
                isAttackReadyFireActive = false;
            }
        }

        /// <summary>
        /// Particles play their appearance only when the spawned object carries a ParticleManager;
        /// objects without one are left as spawned.
        /// </summary>
        void AppearDangeEffect(GameObject go)
        {
            var particle = go.GetComponent<ParticleManager>();
            if(particle != null)
            {
                particle.PlayAppearence();
            }
        }

        void StopParticleEffect(GameObject go, float? fadeDuration)
        {
            // Effects without a ParticleManager are not stopped here.
            var particle = go.GetComponent<ParticleManager>();
            if (particle != null)
            {
                particle.Destroy(fadeDuration);
            }
        }

        public void TurnOnSelectedGlow()
        {
            Figure.TurnOnSelectedGlow();
        }

        public void TurnOffSelectedGlow()
        {
            Figure.TurnOffSelectedGlow();
        }

        //--------------------------------------------------------------------------------------------------------------
        //  UI Handle

        public void SetCardDesc(CardDesc cardDesc)
        {
            // Only replaces the data; the figure, gradient and gauge keep what Initialize set.
            Card = cardDesc;
        }

        public void SetHP(int hp)
        {
            gauge.SetHP(hp);
            // Each HP update also plays the count sound group, whether or not the value changed.
            ZenviRen.Sound.SoundModule.PlaySoundGroup("Bf_Combat_CharCount");
        }

        public void SetHPMax(int hp)
        {
            gauge.SetHPMax(hp);
        }

        public int GetHp()
        {
            return gauge.GetHP();
        }

        public void SetATK(int atk)
        {
            gauge.SetAttack(atk);
        }

        public int GetAtk()
        {
            return gauge.GetAttack();
        }

        public void BounceUp(float duration, float distance, Ease ease)
        {
            // Moves by distance relative to the current height, so a distance of 0.5 from y = 1
            // ends at y = 1.5; a negative distance moves down.
            var sequence = transform.DOMoveY(distance, duration).SetRelative().SetEase(ease);
            Holder.Add(sequence);
        }

        public void DisableCombatInfo()
        {
            gauge.DisableCombatInfo();
        }

        public void SetCombatInfo(CombatSimulationInfo info, bool isBattleLineAttack, int battleLineAttackDamage)
        {
            // Unpacks the simulation result into attacker and defender death flags and damage,
            // then adds the battle-line values.
            gauge.SetCombatInfo(info.IsAttackerDead, info.AttackerDamage, info.IsDefenderDead, info.DefenderDamage, isBattleLineAttack, battleLineAttackDamage);
        }

        public void AddDespawnObject(GameObject obj)
        {
            // Released later by DespawnAndDestroyObjects: objects here are despawned to the pool,
            // while those added through AddDestroyObject are destroyed.
            ToDespawnObjects.Add(obj);
        }
        public void AddDestroyObject(GameObject obj)
        {
            ToDestroyObjects.Add(obj);
        }

        public void SetStandbyMark(bool isSet)
        {
            if (isSet)
                gauge.EnableStandbyMark();
            else
                gauge.DisableStandbyMark();
        }



        public void TurnOffSynergy()
        {
            gauge.DisableSynergy();
        }

        public void SetSynergy(bool isMine, string collectionTeam)
        {
            gauge.SetSynergy(isMine, collectionTeam);
        }

        public void IncreaseSynergy()
        {
            // The effect appears after 0.7 seconds on the figure; the callback then blinks the
            // character white, colors the effect blue and maps the character's billboard texture
            // onto it.
            EffectTool.PlayOnceDelayed("Prefabs/FX002/Fx_Duel_BuffCry_Synergy", 0.7f, FigureTransform, true, (eff) =>
            {
                EffectFactory.WhiteBlink(this);

                // blue
                ColorSelector.Set(eff, "Blue");
                MainTextureTargetContainer tex = eff.GetComponentInChildren<MainTextureTargetContainer>();
                tex.Apply(this, "billboard");
            });
        }

        public void DecreaseSynergy()
        {
            // A red blink, followed by a debuff effect on the image recolored blue.
            EffectFactory.RedBlink(this);
            
            // blue
            var effect = EffectTool.PlayOnce("Prefabs/FX/Fx_Duel_Debuff", FigureImageTransform);
            ColorSelector.Set(effect, "Blue");
        }
    }
}
