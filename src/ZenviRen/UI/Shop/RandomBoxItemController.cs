/*
 * Drives one card slot of the random box presentation: a pooled shard effect chosen by rarity, a
 * reused card view, looping float tweens and aura effects. Initialize must run first, since it
 * registers with GameSystem, stores the presentation data and spawns the shard and card that the
 * position, emission and aura methods read. Slots sit on a circular track: InitializePosition sets
 * an index-based angle, Rotate tweens to a new step, and CalculatePosition maps an angle to a
 * local position. Tweens go into tweenKeeper so KillTweens can stop them, and spawned effects go
 * into despawnList so Clear can remove them.
 */
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;

namespace ZenviRen.UI.Shop
{
    public partial class RandomBoxItemController : MonoBehaviour
    {
        // UI 전환 시에 월드 오브젝트의 게임 시스템에 대한 레퍼런스가 누수가 발생한다. (3)
        private void OnDestroy()
        {
            // IsInitialized avoids calling into a GameSystem that is already gone, and
            // isRegistered limits unregistering to objects that Initialize registered.
            if (GameSystem.IsInitialized && isRegistered)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        public bool IsOpen { get; set; }

        /// <summary>
        /// card data, read only.
        /// </summary>
        public CardData CardData { get; private set; }


        /// <summary>
        /// special bursting effect === about state === pooled object. (not card)
        /// </summary>
        public GameObject Shard { get; private set; }

        /// <summary>
        /// not pooled object.
        /// </summary>
        public GameObject Card { get; private set; }

        // front->back idx 순 
        public float CurrentAngle
        {
            get { return currentAngle; }
            set
            {
                //position update.
                transform.localPosition = CalculatePosition(value);
                // The setter moves the card without y correction before storing the angle, so the
                // card jumps straight to the arc point for that angle.
                currentAngle = value; // and angle update.
            }
        }

        public void Initialize(CardData cardData, RandomBoxPresentationData data, string shardType, RandomBoxMainPresentation mainPresentation)
        {
            if (isRegistered == false)
            {
                // Pooled instances can be initialized more than once, and the flag keeps
                // registration to a single time.
                GameSystem.RegisterObject(this);
                isRegistered = true;
            }

            // Clearing the list drops references left from an earlier use of this pooled object
            // before new tweens are recorded.
            tweenKeeper.Clear();
            BlackImage.color = BlackImage.color.OverrideAlpha(0);

            CardData = cardData;
            IsOpen = false;

            presData = data;
            this.mainPresentation = mainPresentation;
            Helper.Initialize();

            Helper.Reset();

            // The card starts transparent; its alpha returns to 1 only through
            // SetCardVisible(true).
            SetCardVisible(false);

            // The shard must exist before the mesh material and animator lookups below, which both
            // read Shard. For the same reason, SpawnCard comes before SetFloatingTween, which
            // floats Card.transform.
            SpawnShard(shardType);

            SpawnCard();
           
            SetFloatingTween();

            InitializeMeshMaterial();

            holderableAnimators = Shard.transform.GetComponentsInChildren<HolderableAnimator>();
            for (int index = 0; index < holderableAnimators.Length; ++index)
            {
                var animator = holderableAnimators[index];
                animator.Initialize();
            }

            ShardRoot.localPosition = Vector3.zero;
        }

        /// <summary>
        /// when card is appeared. Not open.
        /// Do something specail things.
        /// </summary>
        public void PlayOpenSequence()
        {
            Helper.Play();

            // 가차 결과가 누적하기 때문에 사라진 카드에 대한 수량을 줄여 주어야 합니다.
            mainPresentation.CardCounts[this.CardData.name]--;
        }

       

        /// <summary>
        /// 카드 오픈시 출현 카드 제거. + 만드는 도중 삭제.
        /// </summary>
        public void Clear()
        {
            //reset
            SetMeshEmission(0);

            // item(effect) clear...
            while (despawnList.Count != 0)
            {
                // Items are taken from the end, so later effects are handled first. Null entries,
                // such as the empty aura slots PlayAura adds for some rarities, and items without
                // an EffectController are simply removed from the list.
                var item = despawnList.RemoveLast();
                if (item != null)
                {
                    var controller = item.GetComponent<EffectController>();
                    if (controller == null)
                    {
                        continue;
                    }

                    // UI 전환 시에 월드 오브젝트의 게임 시스템에 대한 레퍼런스가 누수가 발생한다. (4)
                    if (controller.SelfDestroyAfterComplete == false || controller.IsComplete() == false)
                    {
                        if (item.activeInHierarchy) //just set false and update x.
                        {
                            controller.OnComplete = null;
                            controller.SelfDestroyAfterComplete = false;
                            EffectTool.Destroy(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// card array.
        /// </summary>
        /// <param name="myIndex">card array number.</param>
        /// <param name="currentFront"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public Vector3 InitializePosition(int myIndex, int currentFront, int totalCount)
        {
            // position is this slot's offset from the front slot, and unitAngle splits a full turn
            // evenly. With myIndex 2, currentFront 0 and totalCount 5, position is 2, unitAngle is
            // 2π/5 (72°) and the angle is 144°.
            position = myIndex - currentFront;
            unitAngle = Mathf.PI * 2 / totalCount;
            currentAngle = unitAngle * position;
            Vector3 localPosition = CalculatePosition(currentAngle);
            return localPosition;
        }

        public Vector3 CalculatePosition(float angle, bool yCorrection = false)
        {
            // Angle 0 gives the front point (0, 0, 0), and angle π gives the far side (0, h, 2r).
            // For 72° the point is about (0.95r, 0.59h, 0.69r): x follows sin, y follows
            // |sin(angle/2)| so it rises toward the back, and z grows with 1 − cos.
            float r = presData.CardMoveRadius;
            float h = presData.CardMoveHeight;
            float x = r * Mathf.Sin(angle);
            float y = h * Mathf.Abs(Mathf.Sin(angle / 2));
            float z = r * (1.0f - Mathf.Cos(angle));

            // With yCorrection, heights below SIN_45_RAD times CardMoveHeight are flattened to 0,
            // which keeps cards near the front on the base line.
            if (yCorrection && y < SIN_45_RAD * presData.CardMoveHeight)
            {
                y = 0;
            }

            Vector3 ret = new Vector3(x, y, z);
            return ret;
        }

        public void Rotate(int move, float duration, Ease ease, bool yCorrection = true, float? overrideYStartPosition = null, bool skipPresentaiton = false)
        {
            //next angle.
            position = position - move;
            var newAngle = unitAngle * position;

            // The tween runs a factor from 0 to 1, and setting skipPresentaiton gives zero
            // duration so the motion ends at once. currentAngle keeps the start angle until
            // completion, so every frame interpolates between fixed ends.
            var tweener = DOTweenEx.ToFloat(0, 1, skipPresentaiton ? 0f : duration, (t) =>
            {
                var tempCurrentAngle = Mathf.Lerp(currentAngle, newAngle, t);

                var pos = this.CalculatePosition(tempCurrentAngle, yCorrection);

                // When a start height is given, y blends from it to the arc height, so a card
                // released at a dragged height eases back onto the track.
                if (overrideYStartPosition.HasValue)
                {
                    var y = Mathf.Lerp(overrideYStartPosition.Value, pos.y, t);
                    pos = pos.OverrideY(y);
                }

                this.transform.localPosition = pos;
            }).SetEase(ease);

            tweener.OnComplete(() =>
            {
                // On completion the stored angle is committed and the card snaps to the
                // uncorrected arc point, so any y flattening ends with the tween.
                this.currentAngle = newAngle;
                transform.localPosition = CalculatePosition(this.currentAngle);
            });

            tweenKeeper.Add(tweener);
        }

        public void Rotate(int move, bool yCorrection = true, float? overrideYStartPosition = null, bool skipPresentaiton = false)
        {
            Rotate(move, presData.CardMoveDuration, presData.CardMoveEase, yCorrection, overrideYStartPosition, skipPresentaiton);
        }

        /// <summary>
        /// highlight card.
        /// </summary>
        /// <param name="active"></param>
        public void SetPushed(bool active)
        {
            // Only z changes: 75 pushes the card back from its arc position and 0 puts it on the
            // front plane, replacing the z that CalculatePosition gave.
            transform.localPosition = transform.localPosition.OverrideZ(active ? 75 : 0);
        }

        /// <summary>
        /// card visible change.
        /// </summary>
        /// <param name="active"></param>
        public void SetCardVisible(bool active)
        {
            CardContainer.GetComponent<CanvasGroup>().alpha = active ? 1f : 0;
        }

        /// <summary>
        /// card change.
        /// </summary>
        /// <param name="cardData"></param>
        public void ChangeCard(CardData cardData, int level)
        {
            var view = Card.GetComponent<CardView>();
            view.Set(cardData, level);
        }

        /// <summary>
        /// spawn card shard.
        /// </summary>
        void SpawnShard(string shardType)
        {
            string path;
            if (CardData.rarity == CardRarity.Common)
            {
                path = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_Shard_R01";
            }
            else if (CardData.rarity == CardRarity.Uncommon)
            {
                path = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_Shard_R02";
            }
            else if (CardData.rarity == CardRarity.Rare)
            {
                path = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_Shard_R03";
            }
            else if (CardData.rarity == CardRarity.Epic || CardData.rarity == CardRarity.Legendary)
            {
                path = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_Shard_R04";
            }
            else
            {
                // Any rarity outside the four handled groups throws instead of spawning; Epic and
                // Legendary share one shard.
                throw new ArgumentOutOfRangeException(string.Empty, CardData.rarity, null);
            }

            // The type is always joined with a single underscore, so both Gold and _Gold become
            // the suffix _Gold.
            if (shardType.StartsWith("_") == false)
            {
                shardType = "_" + shardType;
            }
            path += shardType;

            // A pooled slot keeps its shard across uses, and a shard whose PrefabTag already
            // matches the path is kept. Otherwise the cached renderers and material are dropped so
            // InitializeMeshMaterial rebuilds them for the new shard, and the old shard goes back
            // to the pool.
            if (Shard != null)
            {
                var prefabTag = Shard.GetComponent<PrefabTag>();
                if (prefabTag != null && prefabTag.PrefabName == path)
                {
                    return; // 같은 거면 리턴.
                }

                cachedMeshRenderers = null;
                meshMaterial = null;
                EffectPrefabPool.Despawn(Shard);
            }

            Shard = EffectPrefabPool.Spawn(path, ShardContainer);
            Shard.SetActive(true);
            Shard.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// spawn card
        /// </summary>
        void SpawnCard()
        {
            // The card view object is spawned once per controller and reused; only its data is
            // refreshed on each call.
            if (Card == null)
            {
                Card = EffectPrefabPool.Spawn("Prefabs/UI/Card/CARD_Detail", CardContainer.transform);
                Card.SetActive(true);
                Card.transform.localPosition = Vector3.zero;
            }

            CardModule cardModule = GameSystem.FindModule<CardModule>();
            var cardRow = cardModule.GetCard(CardData.name);
            // A card with no row in CardModule is shown at level 1.
            int currentLevel = cardRow == null ? 1 : cardRow.level;

            var view = Card.GetComponent<CardView>();
            view.Set(CardData, currentLevel);
        }

        void SetFloating(Transform container, float duration, float xDistance, float yDistance, Ease easing)
        {
            // Skipping a container that is already tweening stops repeated Initialize calls on a
            // pooled slot from stacking float loops.
            if (DOTween.IsTweening(container.transform))
            {
                return;
            }
            // The container starts at half the distances, so the loops below, moving down by
            // yDistance and left by xDistance, swing around the original point.
            container.transform.localPosition = new Vector3(xDistance / 2, yDistance / 2);

            // A random delay of up to twice the duration keeps slots out of step. The Y loop
            // cycles every duration and the X loop every two durations, offset by half a duration.
            // Only the delay sequence is stored in tweenKeeper.
            float delay = UnityEngine.Random.Range(0.0f, duration * 2);
            Sequence seq = IxmeZa.DOVirtualEx.DelayedCallFix(delay, () =>
            {
                container.transform.DOLocalMoveY(container.localPosition.y - yDistance, duration)
                .SetEase(easing)
                .SetLoops(-1, LoopType.Yoyo);
                container.DOLocalMoveX(container.localPosition.x - xDistance, duration * 2)
                    .SetEase(easing)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetDelay(duration / 2);
            });
            tweenKeeper.Add(seq);
        }

        /// <summary>
        /// card slot aura effect
        /// </summary>
        public void PlayAura()
        {
            var cardTransform = transform.FindChildByName("Card");

            string backFxPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_BackAura";
            string frontFxPath = "Prefabs/Cutscene/RandomBox/Fx_RandomBox_FrontAura";

            var rarity = CardData.rarity;
            GameObject backObj = null, frontObj = null;

            // Common and Legendary add no aura, so both objects stay null. Uncommon gets only the
            // back aura, and Rare and Epic get a blue or purple lens flare plus back and front
            // auras. Back effects go first among siblings so they draw behind the card, and the
            // front effect goes last.
            if (rarity == CardRarity.Common)
            {
                //do nothing.
            }
            else if (rarity == CardRarity.Uncommon)
            {
                backObj = EffectTool.PlayLoop(backFxPath, cardTransform.transform);
                backObj.transform.SetAsFirstSibling();
            }
            else if (rarity == CardRarity.Rare || rarity == CardRarity.Epic)
            {
                var lensflareObj = EffectTool.PlayLoop($"Prefabs/Cutscene/RandomBox/Fx_RandomBox_BackLensflare_{(rarity == CardRarity.Rare ? "Blue" : "Purple")}", cardTransform.transform);
                lensflareObj.transform.SetAsFirstSibling();
                despawnList.Add(lensflareObj);

                backObj = EffectTool.PlayLoop(backFxPath, cardTransform.transform);
                backObj.transform.SetAsFirstSibling();

                frontObj = EffectTool.PlayLoop(frontFxPath, cardTransform.transform);
                frontObj.transform.SetAsLastSibling();
            }
            else if (rarity == CardRarity.Legendary)
            {
                //no fx.
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            ColorSelector.Set(backObj, rarity.ToString());
            ColorSelector.Set(frontObj, rarity.ToString());

            // Both objects are recorded even when null, and Clear drops null entries.
            despawnList.Add(backObj);
            despawnList.Add(frontObj);
        }

        //delay
        public void AddDespawnList(GameObject obj)
        {
            despawnList.Add(obj);
        }

        /// <summary>
        /// Set mesh emission tweener.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="duration"></param>
        public void SetMeshEmission(float start, float end, float duration)
        {
            // The material is prepared first so the tween writes to the shared copy, and the tween
            // is kept so KillTweens can stop it.
            InitializeMeshMaterial();

            var tweener = DOTweenEx.ToFloat(start, end, duration, t =>
            {
                meshMaterial.SetFloat("_EmissionInt", t);
            }).SetEase(Ease.Linear);
            tweenKeeper.Add(tweener);
        }

        /// <summary>
        /// Set mesh emission
        /// </summary>
        /// <param name="value">-1 ~ 1</param>
        public void SetMeshEmission(float value)
        {
            // This overload writes directly and relies on meshMaterial having been set by
            // InitializeMeshMaterial, as Initialize does.
            meshMaterial.SetFloat("_EmissionInt", value);
        }

        void InitializeMeshMaterial()
        {
            if (cachedMeshRenderers == null)
            {
                // Inactive renderers are included so the material covers the whole shard.
                cachedMeshRenderers = Shard.GetComponentsInChildren<MeshRenderer>(true);
            }

            if (meshMaterial == null && cachedMeshRenderers.Length > 0)
            {
                // A copy of the first renderer's material is shared by all renderers, so emission
                // changes hit every mesh of this shard at once and no other shard. With no
                // renderers, meshMaterial stays null.
                meshMaterial = new Material(cachedMeshRenderers[0].material);
                foreach (MeshRenderer item in cachedMeshRenderers)
                {
                    item.material = meshMaterial;
                }
            }
        }

        /// <summary>
        /// make floating tweener.
        /// </summary>
        public void SetFloatingTween()
        {
            // ShardContainer === rotater;
            SetFloating(ShardContainer, presData.ShardFloatingPeriod,
                presData.ShardFloatingX, presData.ShardFloatingY, presData.ShardFloatingEase);

            SetFloating(Card.transform, presData.CardFloatingPeriod,
              presData.CardFloatingX, presData.CardFloatingY, presData.CardFloatingEase);
        }

        /// <summary>
        /// all tween going to turn off.
        /// </summary>
        public void KillTweens()
        {
            foreach (var tween in tweenKeeper)
            {
                // Kill(false) stops tweens without completing them, so Rotate's completion snap
                // and angle update do not run.
                tween.Kill(false);
            }

            tweenKeeper.Clear();
        }

        public void UpdateLevel()
        {
            // Does nothing before SpawnCard has created the card view.
            if (Card == null)
                return;

            CardModule cardModule = GameSystem.FindModule<CardModule>();
            var cardRow = cardModule.GetCard(CardData.name);

            var view = Card.GetComponent<CardView>();
            view.Set(CardData, cardRow.level);
        }


    }
}
