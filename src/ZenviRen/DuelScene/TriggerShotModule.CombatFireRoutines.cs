/*
 * Plays the visual side of individual combat skills. Each public method takes a combat message
 * naming the attacker, the target or leader, and a map of effect prefabs keyed by role such as
 * "Start", "Hit" or "Pivot". Each method spawns those prefabs through PlayPrefab, fires
 * projectiles built by ProjectileFactory, and sequences later steps with coroutines started on
 * this module or with DOTween sequences. Durations and counts mostly come from
 * DuelSkillOverrideManager.Apply2 for the attacker's character and a skill key. Every prefab key a
 * method reads must be present, since an indexer lookup on a missing Dictionary key throws
 * KeyNotFoundException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.Presentation;
using IxmeZa;
using Object = UnityEngine.Object;
using ZenviRen.CommonTools;

namespace ZenviRen.DuelScene
{
    internal partial class TriggerShotModule : TriggerShotModuleBase
    {
        // Shocker
        public void FireSingleBarToUnitLeader(ShockerCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            // The start effect plays on the attacker first; the two bars below run independently
            // of it and of each other.
            this.PlayPrefab(msg.From, prefab["Start"]);

            var shootPivot = this.GetPivotPositionAt(msg.From, prefab["Muzzle"]);

            // TransformPoint maps a point one unit left or right in the leader's local space, so
            // the two bar origins follow the leader's rotation and scale and sit on either side of
            // it.
            var leftPos = msg.Leader.transform.TransformPoint(Vector3.left * 1.0f);
            var rightPos = msg.Leader.transform.TransformPoint(Vector3.right * 1.0f);

            // Spawns one Shoot effect under Root, stretches it from "from" to "to" with
            // EffectLengthHelper, and aims it with LookAt. It then passes the resulting angles
            // through OverrideX with 90, which replaces only the X component and keeps the Y and Z
            // from LookAt.
            Action<Vector3, Vector3> a_ApplyBar = (from, to) =>
            {
                var go = EffectTool.PlayOnce(prefab["Shoot"].Prefab, this.Root);
                this.ProcessColorVariation(go, prefab["Shoot"]);

                go.transform.position = from;
                EffectLengthHelper.Process(go, from, to);
                go.transform.LookAt(to);
                go.transform.localEulerAngles = go.transform.localEulerAngles.OverrideX(90f);
            };

            // The two calls converge from the side points onto the leader's own position, forming
            // a pair of bars.
            a_ApplyBar(leftPos, msg.Leader.transform.position);
            a_ApplyBar(rightPos, msg.Leader.transform.position);
        }

        // Deadpool
        public void FireMultipleProjectileToUnitLeader(WarMachineCombatMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var fromPosition = this.GetPivotPositionAt(msg.From, prefab["Muzzle"]);

            // The aim point moves 1.5 units up when the target's team is the left team and 1.5
            // down otherwise. CalculateSlotFigurePosition on the enemy team then turns it into a
            // slot figure position using the slot width.
            var leader = msg.Target.Team.IsLeftTeam()
                            ? msg.Leader.transform.position + new Vector3(0, 1.5f, 0)
                            : msg.Leader.transform.position - new Vector3(0, 1.5f, 0);

            var targetPosition = msg.Target.Team.Enemy().CalculateSlotFigurePosition(leader, Slot.GetSize().x);

            // Integer division spreads the projectiles over three slots and drops any remainder.
            // For example, 10 gives 3 per slot, so 9 are fired; a count below 3 gives 0, so
            // nothing is fired.
            var projectileCount   = (int) msg.Data.ProjectileData.UserData;
            var projectilePerSlot = projectileCount / 3;
            var count             = project2.Content.Skill.PresentationConstantsHelper.GetInteger("DeadPool_Y_Count");
            var space             = project2.Content.Skill.PresentationConstantsHelper.GetFloat("DeadPool_Y_Space");
            var spaceDuration     = project2.Content.Skill.CombatDelayConfig.GetDelayValue("DeadPool", "projectile_space_duration");

            void a_Shot(Vector3 fromPos, Vector3 toPos, int projectileIndex)
            {
                // count must be nonzero because it is the modulus. With count = 4, indices 3, 7
                // and so on are last, and only those hits also play the Distortion prefab.
                var isLast     = ((projectileIndex + 1) % count) == 0;
                var projectile = ProjectileFactory.CreateProjectile(msg.Data.ProjectileData);

                projectile.Fire(fromPos, toPos, () =>
                {
                    var hitInstance = this.PlayPrefab(msg.Target, prefab["Hit"]);
                    hitInstance.transform.position = toPos;

                    if (isLast)
                    {
                        this.PlayPrefab(msg.Target, prefab["Distortion"]);
                    }
                });
            }

            {
                void play(int slotIndex, int index)
                {
                    // Each slot shifts the aim down by one slot height per slotIndex. Within a
                    // slot, projectiles are spread around the centre by (index - (count - 1) / 2)
                    // slot heights times space. With count = 3: index 0 lands +h*space, index 1 at
                    // the centre, and index 2 at -h*space.
                    var toPosition = targetPosition + new Vector3(0, -Slot.GetSize().y * slotIndex, 0) + new Vector3(0, -Slot.GetSize().y * (index - (count - 1) * 0.5f), 0f) * space;
                    a_Shot(fromPosition, toPosition, index);
                }

                // Slots 0, 1 and 2 are fired strictly one after another, with spaceDuration
                // between every shot. The whole volley therefore takes about 3 * projectilePerSlot
                // * spaceDuration after this method returns.
                this.StartCoroutine(Routine());

                IEnumerator Routine()
                {
                    // StartCoroutine runs the body synchronously up to the first yield, so this
                    // zero wait pushes the first shot out of the calling frame.
                    yield return new WaitForSeconds(0.0f);

                    for (var i = 0; i < projectilePerSlot; i++)
                    {
                        play(0, i);

                        yield return new WaitForSeconds(spaceDuration);
                    }

                    for (var i = 0; i < projectilePerSlot; i++)
                    {
                        play(1, i);

                        yield return new WaitForSeconds(spaceDuration);
                    }

                    for (var i = 0; i < projectilePerSlot; i++)
                    {
                        play(2, i);

                        yield return new WaitForSeconds(spaceDuration);
                    }
                }
            }
        }

        // EricBrooks
        public void FireMultipleBarToUnitLeader(EricBrooksCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var fromCharacter = msg.From;

            // The attacker blinks red before anything else is spawned.
            EffectFactory.RedBlink(fromCharacter);

            var startInstance = this.PlayPrefab(msg.From, prefab["Start"]);

            // headPosition is meaningful only when a "Pivot" prefab is supplied. Otherwise it
            // stays zero and the attacker's character centre is used as the origin instead.
            var headPosition = prefab.ContainsKey("Pivot") ? this.GetPivotPositionAt(msg.From.Character, prefab["Pivot"]) : Vector3.zero;

            if (prefab.ContainsKey("Pivot"))
            {
                startInstance.transform.position = headPosition;
            }

            // timing supplies PieceCount. The loop compares an int against it, so a fractional
            // value rounds the number of pieces up (2.5 gives 3).
            var timing = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.rain_of_fire.ToKey());

            void a_Work()
            {
                var endPos = msg.TargetLeader.BillboardTransform.position;

                var fromPos = prefab.ContainsKey("Pivot") ? headPosition : fromCharacter.CharacterCenterTransform.position;

                EffectFactory.RedBlinkLeader(msg.TargetLeader);

                for (var i = 0; i < timing["PieceCount"]; i++)
                {
                    var piece = ProjectileFactory.CreateProjectile(ProjectileType.EnergyPiece, prefab["Piece"].Prefab);
                    // The pieces travel from the target leader's billboard back to the attacker's
                    // origin, not outward. No arrival callback is given, so nothing waits on them.
                    piece.Fire(endPos, fromPos, null);
                }

                // The hit effect plays right away, in the same call as the pieces are launched,
                // rather than on their arrival.
                this.PlayPrefab(msg.TargetLeader, prefab["Hit"]);
            }

            // a_Work runs once, synchronously; no delay separates the start effect from the
            // pieces.
            a_Work();
        }

        // CaptainMarvel
        public void FireMultipleProjectileAtSlotCharacter(CaptainMarvelCombatMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            this.PlayPrefab(msg.From, prefab["Hand"]);

            var fromPosition   = msg.From.transform.position;
            var targetPosition = msg.TargetPosition;
            // The sign of the Z difference between target and attacker picks the attack variant.
            var depth          = targetPosition.z - fromPosition.z;

            TriggerPrefab attackData;
            // Target further along Z uses AttackC, nearer uses AttackB, and exactly equal depth
            // uses Attack. For example, attacker z = 2 and target z = 5 gives depth 3, so AttackC
            // is chosen.
            if (depth > 0f)
            {
                attackData = prefab["AttackC"];
            }
            else if (depth < 0f)
            {
                attackData = prefab["AttackB"];
            }
            else
            {
                attackData = prefab["Attack"];
            }

            var attackInstance = this.PlayPrefab(msg.From, attackData);
            var rotationHelper = attackInstance.GetComponent<EffectRotationHelper>();

            if (rotationHelper != null)
            {
                // The rotation helper is optional on the attack prefab. The supplied callback maps
                // any angle above 160 to 0 and all other angles to 180.
                rotationHelper.Process(fromPosition, targetPosition, angle => angle > 160f ? 0f : 180f);
            }
        }

        // ThunderBall
        public void PlayOnceBall(ThunderBallCombatMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var ball             = this.PlayPrefab(msg.From, prefab["Ball"]);
            var objectController = ball.GetComponentInChildren<Animator>();

            // The ball's animator controller is copied onto the Instance prefab's animator, so
            // both objects run the same controller.
            var animatorController = ball.GetComponentInChildren<Animator>().runtimeAnimatorController;

            var instance = this.PlayPrefab(msg.From, prefab["Instance"]);
            var animator = instance.GetComponentInChildren<Animator>();

            animator.runtimeAnimatorController = animatorController;

            var fromName  = msg.From.Character.Card.Name;
            var fromImage = msg.From.FigureImage;

            this.StartCoroutine(Play());

            IEnumerator Play()
            {
                // Both local functions load a card sprite for the attacker by name and swap it
                // into the attacker's figure image. func10 uses "billboard2" and func1 uses
                // "billboard", which the normal path restores at the end.
                Sprite func10()
                {
                    var sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromName, "billboard2");
                    fromImage.sprite = sprite;

                    return sprite;
                }

                Sprite func1()
                {
                    var sprite = AssetBundleManager.LoadCardAsset<Sprite>(fromName, "billboard");
                    fromImage.sprite = sprite;

                    return sprite;
                }

                // The lightning branch plays only the Win clip, the HandS effect and the
                // "billboard2" image, then ends. It skips the ball effect, camera shake and
                // grenade overlay below.
                if (msg.IsLightning)
                {
                    var winClip = AssetBundleManager.LoadResource<AnimationClip>(prefab["Win"].ClipName);
                    EffectTool.PlayAnimationClip(objectController, winClip);

                    this.PlayPrefab(msg.From, prefab["HandS"]);
                    func10();

                    yield break;
                }

                EffectFactory.CreateThunderBallEffect(ball);

                var timing = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.thunder_ball.ToKey());

                // 애니메이션 시간 계산
                var shootFrameRate  = timing["ShootTimelineFrameRate"];
                var shootFrameCount = timing["ShootTimelineFrameCount"];
                // The shoot duration is frame count divided by frame rate. For example, 30 frames
                // at 60 fps gives 0.5 seconds.
                var shootDuration   = shootFrameCount / shootFrameRate;

                // IsisLandingFire selects the ShootS clip instead of Shoot. The coroutine waits
                // for the Duration that PlayAnimationClip reports before shaking the camera.
                var clip = AssetBundleManager.LoadResource<AnimationClip>(prefab[!msg.IsisLandingFire ? "Shoot" : "ShootS"].ClipName);

                var duration = EffectTool.PlayAnimationClip(objectController, clip, true, true);
                yield return new WaitForSeconds(duration.Duration);

                EffectTool.Effect.CameraShake();

                {
                    // The grenade overlay lives for half the shoot duration and is then destroyed
                    // directly, not returned to a pool. With the 0.5 s example above, that is 0.25
                    // s.
                    var killTimeDuration = shootDuration * 0.5f;

                    var overlapInstance = this.PlayPrefab(msg.From, prefab["Granade"]);

                    yield return new WaitForSeconds(killTimeDuration);

                    Object.Destroy(overlapInstance);
                }

                // After the overlay is gone, the hand effect plays and the figure image returns to
                // the "billboard" sprite.
                this.PlayPrefab(msg.From, prefab["Hand"]);

                func1();
            }
        }

        // SpiderWeb
        public void FireWebLineToUnitLeader(SpiderWebCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var startPivot = this.PlayPrefab(msg.From, prefab["Pivot"]);

            // Both positions are read through local functions, so each call picks up where the
            // pivot and attacker currently are rather than where they were when the skill started.
            Vector3 getStartPosition() => startPivot.transform.position;
            Vector3 getEndPosition() => msg.Attacker.GetCenterPosition();

            var webName = prefab["Web"].Path;
            // The web is instantiated straight from a resource path rather than through
            // PlayPrefab, and it is parented under Root only once the coroutine starts.
            var web     = Object.Instantiate(AssetBundleManager.LoadResource<GameObject>(webName));

            // WebLine links the leader's transform as Head with the web's transform as Tail; the
            // tail is what gets positioned and tweened.
            var webLine = new WebLine();
            webLine.Head = msg.Leader.transform;
            webLine.Tail = web.transform;

            this.StartCoroutine(Routine());

            IEnumerator Routine()
            {
                webLine.Tail.position = getStartPosition();

                // The web is aimed from the start pivot towards the attacker's centre; the
                // EffectRotationHelper component must exist on the web prefab.
                web.GetComponent<EffectRotationHelper>().Process(getStartPosition(), getEndPosition());
                web.transform.SetParent(this.Root.transform);

                var timing       = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.spider_web.ToKey());
                var webDuration  = timing["ShootDuration"];

                yield return new WaitForSeconds(webDuration);

                // After one ShootDuration of holding, WebLine.DOTween runs for another
                // ShootDuration, reading its target through getStartPosition. The whole routine
                // therefore spans twice ShootDuration.
                webLine.DOTween(webDuration, getStartPosition);

                yield return new WaitForSeconds(webDuration);

                // The start pivot is reactivated and handed back to EffectPrefabPool only when the
                // reference is not null at that point.
                if (startPivot != null)
                {
                    startPivot.Activate();
                    EffectPrefabPool.Despawn(startPivot, true);
                }
            }
        }

        // Quake
        public void FireMultipleBarToUnitLeader(QuakeCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var startInstance = this.PlayPrefab(msg.From, prefab["Start"]);
            startInstance.transform.position = this.GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            // The distortion effect plays on the leader. Its optional MainTextureTargetContainer
            // is fitted to the leader's figure image and given that image's sprite.
            var instance            = this.PlayPrefab(msg.Leader, prefab["Distortion"]);
            var mainTextureContainer = instance.GetComponent<MainTextureTargetContainer>();

            if (mainTextureContainer != null)
            {
                var targetRectTransform = msg.Leader.FigureImage.GetComponent<RectTransform>();
                var targetSize          = targetRectTransform.rect;

                foreach (var target in mainTextureContainer.UiParticleTargets)
                {
                    var main = target.ParticleSystem.main;

                    // Unity uses the separate X, Y and Z start sizes only when startSize3D is on.
                    // Each particle starts as large as the figure image rect, with a depth of 1.
                    main.startSize3D = true;
                    main.startSizeX  = new ParticleSystem.MinMaxCurve(targetSize.width);
                    main.startSizeY  = new ParticleSystem.MinMaxCurve(targetSize.height);
                    main.startSizeZ  = new ParticleSystem.MinMaxCurve(1.0f);
                }

                mainTextureContainer.Apply(msg.Leader.FigureImage.sprite);
            }
        }

        // BlackBolt
        public void FireSingleBarToUnitLeader(BlackBoltCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            this.PlayPrefab(msg.From, prefab["Start"]);
            var attackInstance = this.PlayPrefab(msg.From, prefab["Attack"]);
            // The rotation helper is searched in children, unlike the Captain Marvel path, and
            // aims the attack from the attacker's position to the leader's billboard.
            var rotationHelper = attackInstance.GetComponentInChildren<EffectRotationHelper>();

            if (rotationHelper != null)
            {
                var startPos  = msg.From.transform.position;
                var targetPos = msg.Leader.BillboardTransform.position;

                rotationHelper.Process(startPos, targetPos);
            }

            var distortionInstance  = this.PlayPrefab(msg.Leader, prefab["Distortion"]);
            // Sizes the distortion particles and applies the sprite in the same way as the Quake
            // skill: one particle per target, scaled to the leader's figure rect.
            var mainTextureContainer = distortionInstance.GetComponent<MainTextureTargetContainer>();

            if (mainTextureContainer != null)
            {
                var targetRectTransform = msg.Leader.FigureImage.GetComponent<RectTransform>();
                var targetSize          = targetRectTransform.rect;

                foreach (var target in mainTextureContainer.UiParticleTargets)
                {
                    var main = target.ParticleSystem.main;

                    main.startSize3D = true;
                    main.startSizeX  = new ParticleSystem.MinMaxCurve(targetSize.width);
                    main.startSizeY  = new ParticleSystem.MinMaxCurve(targetSize.height);
                    main.startSizeZ  = new ParticleSystem.MinMaxCurve(1.0f);
                }

                mainTextureContainer.Apply(msg.Leader.FigureImage.sprite);
            }
        }

        // SilverSurfer
        public void ScaleTest(DuelLinkCombatMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var character = msg.From.Character;
            // localScale is a Vector3 value, so the saved copy keeps the pre-shrink scale even
            // after the transform is set to 0.1 below.
            var charaterLocalScale  = character.FigureImageTransform.localScale;
            var originalLocalScale  = charaterLocalScale;

            // The figure shrinks to a tenth immediately, in the same call that plays ScaleDown.
            character.FigureImageTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            this.PlayPrefab(character, prefab["ScaleDown"]);

            this.StartCoroutine(Routine());

            IEnumerator Routine()
            {
                var timing        = DuelSkillOverrideManager.Instance.Apply2(character, EnumDataKey.duel_link.ToKey());
                var shortDuration = timing["ShortDuration"];

                yield return new WaitForSeconds(0.0f);

                // The figure shakes for ShortDuration, and the coroutine waits that same time
                // before scaling back up.
                msg.From.Figure.RequestShake(shortDuration);
                yield return new WaitForSeconds(shortDuration);

                this.PlayPrefab(character, prefab["ScaleUp"]);
                // The original scale is restored together with ScaleUp. The figure is then hidden
                // for 0.5 seconds and shown again.
                character.FigureImageTransform.localScale = originalLocalScale;

                character.FigureImageTransform.Deactivate();

                yield return new WaitForSeconds(0.5f);

                character.FigureImageTransform.Activate();
            }
        }

        // Deathlok
        public void FireOverheatMachineGun(DeathlokCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var startPos  = this.GetPivotPositionAt(msg.From, prefab["Pivot"]);
            var timing    = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.overheat_mg.ToKey());
            // ShootFrequency is the number of shots and ShootDuration the total burst time. Each
            // shot is followed by a wait of duration / count; for example, 1.2 s over 6 shots
            // gives 0.2 s between shots.
            var count     = timing["ShootFrequency"];
            var duration  = timing["ShootDuration"];
            var isCounter = msg.Data.TriggerShotType == project2.Presentation.Data.TriggerShotType.OverheatMGCounter;

            void a_Play()
            {
                // The leader's target position is read again for every shot, so later rounds
                // follow any movement. Each hit effect is moved to the exact point its projectile
                // aimed at.
                var targetPos  = msg.Leader.GetTargetPosition();
                var projectile = ProjectileFactory.CreateProjectile(msg.Data.ProjectileData);

                projectile.Fire(startPos, targetPos, () =>
                {
                    var hit = this.PlayPrefab(msg.Leader, prefab["Hit"]);
                    hit.transform.position = targetPos;
                });
            }

            // The emitter starts before the first shot and is stopped only after the loop's final
            // wait. With a zero count it stops right after the initial zero wait.
            var emitter = msg.From.Figure.ApefxEmitter(prefab["EmitterRange"].Path, prefab["EmitterCenter"].Path, "CharacterCenter");
            emitter.player.StartEffect();

            // Counter attacks use the single MuzzleSP effect; normal fire plays both Muzzle and
            // MuzzleSmoke.
            if (isCounter)
            {
                this.PlayPrefab(msg.From, prefab["MuzzleSP"]);
            }
            else
            {
                this.PlayPrefab(msg.From, prefab["Muzzle"]);
                this.PlayPrefab(msg.From, prefab["MuzzleSmoke"]);
            }

            this.StartCoroutine(Routine());

            IEnumerator Routine()
            {
                yield return new WaitForSeconds(0.0f);

                for (var i = 0; i < count; ++i)
                {
                    a_Play();

                    yield return new WaitForSeconds(duration / count);
                }

                emitter.player.StopEffect();
            }
        }

        // Venom
        public void AttackExtendedTentacles(VenomTentacleCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab)
        {
            var character = msg.From;
            var timing = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.venom_tentacle.ToKey());
            // The same skill key is read twice: once for durations and shake values, and once
            // through the Easing accessor for the shoot and return easings.
            var easing = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.venom_tentacle.ToKey(), valueAccessor: x => x.Easing);

            GameObject createTentacleAtPivot(Vector3 startPos, string tentacleName)
            {
                // Each tentacle is spawned hidden, with its web child hidden too. Both MovePivot
                // and Pivot are placed at the start point, so the tentacle begins collapsed on its
                // pivot.
                var tentacle = this.PlayPrefab(msg.From, prefab[tentacleName]);
                tentacle.Deactivate();

                var web = tentacle.FindChildByName("Fx_TentacleWeb");
                if(web != null)
                {
                    web.Deactivate();
                }

                var movePivot = tentacle.FindChildByName("MovePivot");
                movePivot.transform.position = startPos;

                var pivot = tentacle.FindChildByName("Pivot");
                pivot.transform.position = startPos;

                return tentacle;
            }

            void onShootAction(GameObject tentacle)
            {
                tentacle.Activate();

                var movePivot = tentacle.FindChildByName("MovePivot");
                var web = tentacle.FindChildByName("Fx_TentacleWeb");

                // The tentacle is shown, then its MovePivot tweens to the target over
                // ShootDuration. The web is switched on only when that move completes. The
                // sequence is registered with Holder.
                var seq = DOTween.Sequence();
                seq.Append(movePivot.transform.DOMove(msg.TargetPosition, timing["ShootDuration"]).SetEase(easing["ShootEasing"]));
                seq.AppendCallbackFix(() =>
                {
                    if (web != null)
                    {
                        web.Activate();
                    }
                });

                Holder.Add(seq);
            }

            void onReturnAction(GameObject tentacle, Vector3 returnPosition)
            {
                var movePivot = tentacle.FindChildByName("MovePivot");
                // The return tween moves MovePivot back to the original pivot position over
                // ReturnDuration and is likewise registered with Holder.
                var tween = movePivot.transform.DOMove(returnPosition, timing["ReturnDuration"])
                                              .SetEase(easing["ReturnEasing"]);

                Holder.Add(tween);
            }

            // The pivot positions are read once here and reused both as the tentacles' start
            // points and as their return targets.
            var leftPos = msg.From.Data.PivotLeft;
            var rightPos = msg.From.Data.PivotRight;

            GameObject leftTentacle = null;
            GameObject rightTentacle = null;

            this.StartCoroutine(Routine());

            IEnumerator Routine()
            {
                yield return new WaitForSeconds(0.0f);

                var hand = this.PlayPrefab(character, prefab["Start"]);
                MainTextureTargetContainer.Apply(hand, msg.From.Character, "billboard");

                this.PlayPrefab(character, prefab["Start2"]);

                character.Figure.RequestShake(timing["ShakeDuration"], timing["ShakeStrength"], (int)timing["ShakeVibrato"]);

                leftTentacle  = createTentacleAtPivot(leftPos, "LeftTentacle");
                rightTentacle = createTentacleAtPivot(rightPos, "RightTentacle");

                onShootAction(leftTentacle);
                onShootAction(rightTentacle);

                // The return is timed by a fixed 0.5 seconds from the start of the shot, not by
                // ShootDuration.
                yield return new WaitForSeconds(0.5f);

                onReturnAction(leftTentacle, leftPos);
                onReturnAction(rightTentacle, rightPos);
            }
        }

        // Charactor2
        public void FireOddBallInit(OddBallCombatLeaderMessage msg, Dictionary<string, TriggerPrefab> prefab, List<Vector3> pivotList)
        {
            var timing = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.odd_ball.ToKey());
            var leader = msg.Leader;

            var sequence = DOTween.Sequence();
            var startPos = this.GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);

            // Builds one DOTween sequence holding FireCount spawn-and-fire callbacks, each
            // followed by a FireInterval gap, so the shots are spaced FireInterval apart.
            for (int i = 0; i < timing["FireCount"]; i++)
            {
                // A C# for loop shares one variable across iterations, so the index is copied.
                // Otherwise every callback would see the final value of i.
                int currentIndex = i;
                sequence.AppendCallbackFix(() =>
                {
                    // 공격하는 캐릭터 오브젝트 생성
                    var attackInstance = this.PlayPrefab(msg.From, prefab["Attack"]);
                    attackInstance.transform.position = startPos;

                    // 미사일 발사 및 폭발
                    var projectile = ProjectileFactory.CreateProjectile(msg.Data.ProjectileData);
                    // Targets cycle through pivotList by index modulo its count. For example, 2
                    // pivots and 5 shots hit pivots 0, 1, 0, 1, 0. An empty list sends every shot
                    // to the defender's target position instead.
                    Vector3 targetPos = pivotList.Count == 0 ? msg.Defender.GetTargetPosition() : pivotList[currentIndex % pivotList.Count];

                    projectile.Fire(startPos, targetPos, () =>
                    {
                        // The hit effect plays on the leader but is moved to the exact point that
                        // shot aimed at.
                        var hitInstance = this.PlayPrefab(leader, prefab["Hit"]);
                        hitInstance.transform.position = targetPos;
                    });
                });
                sequence.AppendIntervalFix(timing["FireInterval"]);
            }
        }

        public void AttackJointUlitmate(StarLordAnnihilationConquestCombatLeader msg, Dictionary<string, TriggerPrefab> prefab)
        {
            this.PlayPrefab(msg.From, prefab["Start"]);

            var muzzlePivotPosition = this.GetPivotPositionAt(msg.From.Character, prefab["Pivot"]);
            // The hit point is taken once from the target character's centre; the projectile and
            // its hit effect both use it.
            var hitPivot            = this.GetCenterPositionAt(msg.Target.Character);

            var timing = DuelSkillOverrideManager.Instance.Apply2(msg.From.Character, EnumDataKey.joint_ultimate.ToKey());

            this.StartCoroutine(Routine());

            IEnumerator Routine()
            {
                yield return new WaitForSeconds(0.0f);

                this.PlayPrefabAt(msg.From, prefab["Muzzle"], muzzlePivotPosition);

                var projectile = ProjectileFactory.CreateProjectile(msg.Data.ProjectileData);
                projectile.Fire(muzzlePivotPosition, hitPivot, () =>
                {
                    // The hit prefab plays when the projectile arrives, with PlayPrefab's third
                    // argument set to false, and is placed at the hit point.
                    var trigger = this.PlayPrefab(msg.Target, prefab["Hit"], false);
                    trigger.transform.position = hitPivot;
                });

                var duration = timing["DieDuration"];
                // The target figure's main texture colour is cleared right after firing, before
                // the projectile lands. The coroutine then waits DieDuration.
                msg.Target.Figure.MyColor.MainTexColor = Color.clear;

                yield return new WaitForSeconds(duration);
            }
        }

        public void FireTriggerProjectile(FireTriggerProjectileMessage msg)
        {
            // Unlike the other methods, this one takes no prefab map. The message itself carries
            // the projectile data and the optional hit prefab.
            var startPos = msg.From.CharacterCenterTransform.position;
            var endPos   = msg.Target.GetCenterPosition();

            var projData = msg.ProjectileData;
            var projectile = ProjectileFactory.CreateProjectile(projData);

            // On arrival, the damaged reaction plays only when PlayDamaged is set, and the hit
            // prefab only when one is supplied. Either, both or neither may run.
            projectile.Fire(startPos, endPos, () =>
            {
                if (msg.PlayDamaged)
                {
                    this.PlayDamaged(msg.Target.Character, msg.HitData, null);
                }

                if (msg.HitPrefab != null)
                {
                    this.PlayPrefab(msg.Target, msg.HitPrefab);
                }
            });
        }
    }
}
