/*
 * Builds and places the layered UI pieces for a character illustration in a duel scene. A layer
 * generator finds or creates named RectTransform children under a parent and stretches each one
 * over it. The container uses the generator to make three stacked layers. The setter uses it to
 * make a character Image plus numbered FX Images, whose sprites come from card asset bundles and
 * whose placement comes from card view data, measured against the character sprite. Two
 * face-position classes turn a stored face offset into local, world and screen coordinates, and
 * four exception types close the file.
 */
using System;
using System.Linq;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene {
    /// <summary>
    /// Finds or creates named child layers beneath one parent RectTransform.
    /// </summary>
    class RectTransformLayerGenerator {
        RectTransform parent;


        public RectTransformLayerGenerator(RectTransform parent) {
            this.parent = parent;
        }

        /// <summary>
        /// Children are matched by exact GameObject name, and when several match, the first in
        /// sibling order wins. The result is always reset to fill the parent, so a reused layer
        /// loses any earlier anchors, position, rotation and scale.
        /// </summary>
        public RectTransform GetOrAddLayer(string layerName) {
            RectTransform[] children = CollectChildren();
            var existsLayer = children.Where(child => child.gameObject.name == layerName);

            var exists = existsLayer.Any();
            RectTransform target = exists == false ? CreateNewLayer(layerName) : existsLayer.FirstOrDefault();

            ResetRectTransform(ref target);
            return target;
        }

        /// <summary>
        /// Rebuilt on every lookup, so layers added since the previous call are seen.
        /// </summary>
        RectTransform[] CollectChildren() {
            var childrenTransform = new RectTransform[parent.childCount];
            for(int i =0;i < parent.childCount; i++) {
                Transform child = parent.GetChild(i);
                childrenTransform[i] = child.GetOrAddComponent<RectTransform>();
            }
            return childrenTransform;
        }

        RectTransform CreateNewLayer(string name) {
            // The RectTransform is present from creation. With SetParent's second argument false,
            // the object keeps its local values rather than its world placement.
            var dummy = new GameObject(name,typeof(RectTransform));
            dummy.transform.SetParent(parent, false);
            return dummy.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Anchors spanning 0 to 1 with a zero sizeDelta make the layer cover exactly the parent's
        /// rect. Position, rotation and scale go to identity.
        /// </summary>
        void ResetRectTransform(ref RectTransform target) {
            target.anchorMin = Vector2.zero;
            target.anchorMax = Vector2.one;
            target.sizeDelta = Vector2.zero;
            target.localPosition = Vector3.zero;
            target.localRotation = Quaternion.identity;
            target.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// When the layers are created fresh, the order in Initialize sets sibling order: rear first,
    /// then character, then front. Later siblings draw on top in Unity UI, so front ends up above
    /// the others.
    /// </summary>
    class CharacterImageContainer {
        RectTransform[] children;
        readonly string rearLayerName = "RearLayer";
        readonly string characterLayerName = "CharacterLayer";
        readonly string frontLayerName = "FrontLayer";

        public CharacterImageContainer(RectTransform containerGameObject) {
            Container = containerGameObject;
            Initialize();
        }

        public RectTransform Container { get; private set; }
        public RectTransform RearLayer { get; private set; }
        public RectTransform CharacterLayer { get; private set; }
        public RectTransform FrontLayer { get; private set; }

        void Initialize() {
            var layerGenerater = new RectTransformLayerGenerator(Container);
            RearLayer = layerGenerater.GetOrAddLayer(rearLayerName);
            CharacterLayer = layerGenerater.GetOrAddLayer(characterLayerName);
            FrontLayer = layerGenerater.GetOrAddLayer(frontLayerName);
        }
    }

    /// <summary>
    /// Drives one character Image and its FX overlay Images under a parent layer.
    /// </summary>
    class CharacterImageSetter {

        /// <summary>
        /// Filled by the character sprite load, and read by SetFxLocalScale to turn the texture
        /// size into illustration size.
        /// </summary>
        AssetBundle.CardDataImageResolution CharacterImageResolution;
        RectTransformLayerGenerator layerGenerater;
        readonly string characterImageGameObjectName = "CharacterImage";
        readonly string fxImageGameObjectNamePrefix = "FX";

        public CharacterImageSetter(RectTransform parentLayer) {
            ParentLayer = parentLayer;
            Initialize();
        }

        public RectTransform ParentLayer { get; private set; }
        public UnityEngine.UI.Image CharacterImageComponent { get; private set; }
        public System.Collections.Generic.List<CharacterFxImage> FxImages { get; private set; }

        /// <summary>
        /// On a fresh parent the character image is created before any FX child, so it sits beneath
        /// them. Turning off raycastTarget keeps it from catching pointer input, and it stays
        /// hidden until Load.
        /// </summary>
        void Initialize() {
            layerGenerater = new RectTransformLayerGenerator(ParentLayer);
            var characterImageTransform = layerGenerater.GetOrAddLayer(characterImageGameObjectName);
            CharacterImageComponent = characterImageTransform.GetOrAddComponent<UnityEngine.UI.Image>();
            CharacterImageComponent.raycastTarget = false;
            FxImages = new System.Collections.Generic.List<CharacterFxImage>();
            Hide();
        }

        /// <summary>
        /// Old FX children are hidden first so effects from a previous character do not linger. The
        /// character sprite must load before the FX, because SetFxLocalScale reads its texture
        /// size. With showFxImage false, FxImages keeps its previous entries even though their
        /// objects are now hidden.
        /// </summary>
        public void Load(string characterName,bool showFxImage = false) {
            HideExistFXImages();
            LoadCharacterSprite(characterName);
            if (showFxImage) {
                ActivateFxImageLayers(characterName);
                LoadFxImages(characterName);
            }
            Show();
        }

        public void Show() {
            CharacterImageComponent.SetActive(true);
        }

        public void Hide() {
            CharacterImageComponent.SetActive(false);
        }

        void LoadCharacterSprite(string characterName) {

            // If loading fails, the Image keeps its previous sprite and Load still shows it.
            // CharacterImageResolution is written through the out parameter either way.
            var sprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(characterName, "character",out CharacterImageResolution);
            if (sprite == null) {
                Debug.LogWarning("Could Not Load "+ characterName + "'s Character Sprite");
                return;
            }
            CharacterImageComponent.sprite = sprite;
        }

        /// <summary>
        /// FX numbers start at 1, so an FxCount of 3 yields objects named FX1, FX2 and FX3. The
        /// list is cleared first so entries from the previous character are dropped.
        /// </summary>
        void ActivateFxImageLayers(string characterName) {
            FxImages.Clear();
            var cardViewData = ZenviRen.Data.DB.CardDataRepository.FindCardIllustViewData(characterName);
            var fxCount = cardViewData.FxCount; 
            for (int i=0; i < fxCount; i++) {
                int fxNumber = i + 1;
                var characterFxImage = GetOrAddNewFxImage(fxNumber);
                FxImages.Add(characterFxImage);
            }
        }

        CharacterFxImage GetOrAddNewFxImage(int fxNumber) {
            var wholeName = fxImageGameObjectNamePrefix + fxNumber;
            var fxTransform = layerGenerater.GetOrAddLayer(wholeName);
            var fxImageComponent = fxTransform.GetOrAddComponent<UnityEngine.UI.Image>();
            fxImageComponent.raycastTarget = false;

            // Chooses the plain additive material, or its soft-mask variant when any ancestor has
            // a SoftMask. If the material fails to load, the FX object stays inactive but is still
            // returned and added to the list.
            bool hasSoftMask = fxTransform.GetComponentInParent<SoftMasking.SoftMask>() != null; 
            var fxMaterial = hasSoftMask == false ?
                IxmeZa.BundleResources.Load<Material>("Materials/UI_Additive") :
                IxmeZa.BundleResources.Load<Material>("Materials/UI_Additive_SoftMask");

            if (fxMaterial == null) {
                fxTransform.gameObject.SetActive(false);
            }
            else {
                fxTransform.gameObject.SetActive(true);
                fxImageComponent.material = fxMaterial;
            }

            var characterFxImage = new CharacterFxImage();
            characterFxImage.FxNumber = fxNumber;
            characterFxImage.ImageComponent = fxImageComponent;

            return characterFxImage;
        }


        void LoadFxImages(string characterName) {
            foreach (var characterFxImage in FxImages) {
                
                // The asset key uses lowercase "fx" plus the number, separate from the "FX"
                // GameObject name. For number 1 only, a bare "fx" asset is tried after "fx1".
                var wholeName = "fx" + characterFxImage.FxNumber;
                var fxImage = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(characterName, wholeName, out var resolution);
                if(fxImage == null && characterFxImage.FxNumber == 1) {
                    fxImage = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(characterName, "fx", out resolution);
                }

                // A missing sprite hides that FX and skips its placement. The other entries
                // continue.
                if (fxImage == null) {
                    Debug.LogWarning("Could Not Load " + characterName + "'s FX" + characterFxImage.FxNumber);
                    characterFxImage.Hide();
                    continue;
                }

                characterFxImage.ImageResolution = resolution;
                characterFxImage.ImageComponent.sprite = fxImage;
                
                SetFxLocalScale(characterName, characterFxImage.ImageComponent, resolution, characterFxImage.FxNumber);
            }
        }

        /// <summary>
        /// Places an FX image relative to the character image. Example: say ResolutionScale gives 2
        /// for a 2048-wide character texture, making it 1024 wide, and gives 1 for a 512-wide FX
        /// texture, so the ratio is 0.5. With CharacterScale.x 2 and Fx scale.x 1, the local scale
        /// is 0.5 times 0.5, which is 0.25. With CharacterOffset.x 100 and Fx offset.x 300, the x
        /// position is 300/2 minus 100/2, which is 100.
        /// </summary>
        private void SetFxLocalScale(string characterName,UnityEngine.UI.Image fxImageComponent,AssetBundle.CardDataImageResolution fxImageResolution,int fxNumber) {
            // Without a character sprite there is no reference size, so the FX keeps its current
            // transform.
            if (CharacterImageComponent.sprite == null) {
                return;
            }
            var characterIllustSize = new Vector2(CharacterImageComponent.sprite.texture.width, CharacterImageComponent.sprite.texture.height) / AssetBundle.CardDataImageResolutionExt.ResolutionScale(CharacterImageResolution);
            var fxIllustSize = new Vector2(fxImageComponent.sprite.texture.width, fxImageComponent.sprite.texture.height) / AssetBundle.CardDataImageResolutionExt.ResolutionScale(fxImageResolution);
            var imageSizeRatio = new Vector2(fxIllustSize.x / characterIllustSize.x, fxIllustSize.y / characterIllustSize.y);
            // The view data's Fx array is indexed from zero, while FX numbers start at one.
            var fxIndex = fxNumber - 1;

            var cardViewData = ZenviRen.Data.DB.CardDataRepository.FindCardIllustViewData(characterName);
            var characterOffset = cardViewData.CharacterOffset.ToVector2();
            var characterScale = cardViewData.CharacterScale.ToVector3().OverrideZ(1);

            var fxOffset = cardViewData.Fx[fxIndex].Offset.ToVector2();
            var fxScale = cardViewData.Fx[fxIndex].Scale.ToVector3().OverrideZ(1);

            // Dividing offsets by the character scale brings them into the character image's
            // unscaled space. Subtracting the character offset makes the FX position relative to
            // the character.
            var characterRectOffset = new Vector2(characterOffset.x / characterScale.x, characterOffset.y / characterScale.y);
            var fxRectOffset = new Vector2(fxOffset.x / characterScale.x, fxOffset.y / characterScale.y) - characterRectOffset;

            var fxLocalScale = new Vector3(fxScale.x / characterScale.x,fxScale.y / characterScale.y,1); 
            
            fxImageComponent.rectTransform.localPosition = fxRectOffset;
            fxImageComponent.rectTransform.localScale = Vector3.Scale(fxLocalScale,imageSizeRatio);
        }

        /// <summary>
        /// Matches on a substring, so any child whose name contains "FX" is hidden, not only those
        /// made by GetOrAddNewFxImage.
        /// </summary>
        void HideExistFXImages() {
            for(int i =0;i < ParentLayer.childCount; i++) {
                var child = ParentLayer.GetChild(i);
                if (child.gameObject.name.Contains(fxImageGameObjectNamePrefix)) {
                    child.gameObject.SetActive(false);
                }
            }
        }


    }

    /// <summary>
    /// Pairs an FX Image with its number and sprite resolution.
    /// </summary>
    class CharacterFxImage {
        public UnityEngine.UI.Image ImageComponent;
        public AssetBundle.CardDataImageResolution ImageResolution;
        public int FxNumber;

        public void Show() {
            ImageComponent.gameObject.SetActive(true);
        }

        public void Hide() {
            ImageComponent.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Locates a character's face inside a target rect, using a face offset stored per card.
    /// </summary>
    public class FacePositionOfNativeSizeCharacterImage {
        RectTransform targetRectTransform;
        string characterCardName;
        Vector2 facePosition;
        float scaleBias;


        public FacePositionOfNativeSizeCharacterImage(RectTransform targetRectTransform, string characterCardName,float scaleBias = 1.0f) {
            this.targetRectTransform = targetRectTransform;
            this.characterCardName = characterCardName;
            this.scaleBias = scaleBias;
            Initialize();
        }

        public Vector3 FacePositionInLocalSpace { get; private set; }
        public Vector3 FacePositionInWorldSpace { get; private set; }
        public Vector3 FacePositionInScreenSpace { get; private set; }
        /// <summary>
        /// スクリーンの高さが合わせられたスクリーン空間上の位置  
        /// </summary>
        public Vector3 FacePositionInScaledScreenSpace { get; private set; }

        public void Recalculate() {
            Initialize();
        }

        /// <summary>
        /// The stored offset times scaleBias is added to the rect centre. The screen values are set
        /// only when Camera.main exists, and otherwise keep their earlier values. The scaled screen
        /// value subtracts half of ScaledBaseScreenSize, so it is measured from the centre of that
        /// base screen.
        /// </summary>
        void Initialize() {
            LoadFaceOffsetFromDB();

            FacePositionInLocalSpace = CenterPosition() + ScaledFacePosition();
            FacePositionInWorldSpace = targetRectTransform.TransformPoint(FacePositionInLocalSpace);

            if (Camera.main != null) {
                FacePositionInScreenSpace = RectTransformUtility.WorldToScreenPoint(Camera.main, FacePositionInWorldSpace);

                var allOutAttackScreenSizeUtility = new AllOutAttackScreenSizeUtility();
                FacePositionInScaledScreenSpace = allOutAttackScreenSizeUtility.CalculatePositionInBaseScreenSpace(FacePositionInWorldSpace) - allOutAttackScreenSizeUtility.ScaledBaseScreenSize * 0.5f;
            }
        }

        void LoadFaceOffsetFromDB() {
            facePosition = ZenviRen.Data.DB.CardDataRepository.FindCardViewFaceData(characterCardName).FacePosition.ToVector2();
        }

        /// <summary>
        /// rect.position is the lower-left corner relative to the pivot, so adding half the size
        /// gives the centre. For example, a centre-pivoted 200x100 rect gives (-100,-50) plus
        /// (100,50), which is (0,0).
        /// </summary>
        Vector2 CenterPosition() {
            var rect = targetRectTransform.rect;
            return rect.position + targetRectTransform.rect.size * 0.5f;
        }

        Vector2 ScaledFacePosition() {
            return facePosition * scaleBias;
        }
    }

    /// <summary>
    /// Rescales the native-size face position to the rect's actual sizeDelta, treating 1024x1024 as
    /// the native size.
    /// </summary>
    public class FacePositionOfRectTransform {
        RectTransform targetRectTransform;
        string characterCardName;

        FacePositionOfNativeSizeCharacterImage facePosition;

        Vector2 baseSize = new Vector2(1024, 1024);

        public FacePositionOfRectTransform(RectTransform targetRectTransform, string characterCardName) {
            this.targetRectTransform = targetRectTransform;
            this.characterCardName = characterCardName;
            Initialize();
        }

        public Vector2 FacePositionInNormalizedRect { get; private set; }
        public Vector3 FacePositionInLocalSpace { get; private set; }
        public Vector3 FacePositionInWorldSpace { get; private set; }
        public Vector3 FacePositionInScreenSpace { get; private set; }
        /// <summary>
        /// スクリーンの高さが合わせられたスクリーン空間上の位置  
        /// </summary>
        public Vector3 FacePositionInScaledScreenSpace { get; private set; }

        public void Recalculate() {
            Initialize();
        }

        /// <summary>
        /// Creates a fresh native-size calculator on every call and scales its local position by
        /// sizeDelta divided by 1024. For example, a 512x512 rect turns (40,80) into (20,40).
        /// </summary>
        void Initialize() {
            facePosition = new FacePositionOfNativeSizeCharacterImage(targetRectTransform, characterCardName);
            FacePositionInLocalSpace = Vector2.Scale(facePosition.FacePositionInLocalSpace, SizeRatio());
            FacePositionInWorldSpace = targetRectTransform.TransformPoint(FacePositionInLocalSpace);

            if (Camera.main != null) {
                FacePositionInScreenSpace = RectTransformUtility.WorldToScreenPoint(Camera.main, FacePositionInWorldSpace);

                var allOutAttackScreenSizeUtility = new AllOutAttackScreenSizeUtility();
                FacePositionInScaledScreenSpace = allOutAttackScreenSizeUtility.CalculatePositionInBaseScreenSpace(FacePositionInWorldSpace) - allOutAttackScreenSizeUtility.ScaledBaseScreenSize * 0.5f;
            }
            // Converts the position to pivot-relative rect fractions. With pivot (0.5,0.5) and a
            // size of 512, the point (20,40) becomes about (0.539,0.578). A zero sizeDelta axis
            // gives an infinite or NaN component.
            var rectOffset = new Vector2(FacePositionInLocalSpace.x / targetRectTransform.sizeDelta.x, FacePositionInLocalSpace.y / targetRectTransform.sizeDelta.y);
            FacePositionInNormalizedRect = targetRectTransform.pivot + rectOffset;
        }


        Vector2 SizeRatio() {
            var widthRatio = targetRectTransform.sizeDelta.x / baseSize.x;
            var heightRatio = targetRectTransform.sizeDelta.y / baseSize.y;
            return new Vector2(widthRatio, heightRatio);
        }
    }

    /// <summary>
    /// Exception types with no state of their own. The last three pass their message to the base
    /// Exception.
    /// </summary>
    public class MoveStartSlotCharacterNullException : Exception {
        public MoveStartSlotCharacterNullException() {
        }
    }

    public class MoveTargetSlotCharacterNotNullException : Exception {
        public MoveTargetSlotCharacterNotNullException(string msg) : base(msg) {
        }
    }

    public class SlotFoundBySlotEnumNullException: Exception {
        public SlotFoundBySlotEnumNullException(string msg) : base(msg) {
        }
    }

    public class SlotEnumCardIdPairMismatchedException : Exception {
        public SlotEnumCardIdPairMismatchedException(string msg) : base(msg) {
        }
    }
}
