/*
 * Wraps a container object whose child cuts, named with the AllOutAttackCut prefix, make up a
 * group cut-in, and builds one AllOutAttackGroupCutInPanel per cut, indexed by the number in its
 * name with the _Main cut at slot 0. Callers fetch panels by number. Each panel loads a character
 * image and a background sprite for a character, then positions its character image from an offset
 * that can be pushed vertically on screens taller than the base size. The container's
 * ColorSelector, when present, recolours the whole group by colour-set name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using IxmeZa;
using Melvezo;
using DG.Tweening;
using System.Linq;
using ZenviRen.CommonTools;
using ZenviRen.AssetBundle;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 각성 일격 컷인연출의 컷인 몇개가 대상이 들어있음.
    /// </summary>
    partial class AllOutAttackGroupCutIn
    {
        /// <summary>
        /// Panels indexed by cut number, with slot 0 holding the _Main cut, so the array length
        /// equals the number of matching children.
        /// </summary>
        private AllOutAttackGroupCutInPanel[] cutInPanels;
        private List<Transform> allCuts;
        private readonly string CutInPrefix = "AllOutAttackCut";

        /// <summary>
        /// When no matching child is found the constructor returns early: the panel array stays
        /// unset and MaxCutNumber keeps its default of 0.
        /// </summary>
        public AllOutAttackGroupCutIn(GameObject cutContainerGameObject)
        {
            this.cutContainerGameObject = cutContainerGameObject;
            this.RectTransform = cutContainerGameObject.GetComponent<RectTransform>();
            this.colorSelector = cutContainerGameObject.GetComponent<ColorSelector>();
            this.CollectCuts();
            if (allCuts.Count <= 0)
            {
                Debug.LogError($"{cutContainerGameObject.name}에서 올바른 컷을 찾을 수 없었습니다.");
                return;
            }

            this.SetupCutInPanels();
        }

        /// <summary>
        /// Highest valid cut index, one less than the number of collected cuts; with _Main plus
        /// cuts 1 and 2 it is 2.
        /// </summary>
        public int MaxCutNumber { get; private set; }
        public RectTransform RectTransform { get; private set; }

        public void SetColor(string colorSetName)
        {
            if(this.colorSelector != null)
                this.colorSelector.Apply(colorSetName);
        }

        private void SetupCutInPanels()
        {
            MaxCutNumber = this.allCuts.Count - 1;
            this.cutInPanels = new AllOutAttackGroupCutInPanel[this.allCuts.Count];
            foreach (var tr in this.allCuts)
            {
                // The cut named exactly with the _Main suffix goes to slot 0, and every other cut
                // is placed by the number parsed from its name, so names must run from 1 to
                // MaxCutNumber without gaps for every slot to be filled.
                if (tr.name.Equals(this.MainTargetCutName()))
                {
                    this.cutInPanels[0] = new AllOutAttackGroupCutInPanel(tr.gameObject, 0);
                    continue;
                }

                // For example a child named AllOutAttackCut2 parses to 2 and lands in slot 2.
                int targetCutNumber = this.GetCutNumber(tr.name);
                this.cutInPanels[targetCutNumber] = new AllOutAttackGroupCutInPanel(tr.gameObject, targetCutNumber);
            }
        }

        public AllOutAttackGroupCutInPanel GetMainCutInPanel()
        {
            // The check only covers an empty group; slot 0 holds whatever SetupCutInPanels placed
            // there.
            if (this.allCuts.Count <= 0)
            {
                Debug.LogError("메인 컷이 존재하지 않습니다.");
                return null;
            }

            return this.cutInPanels[0];
        }

        public AllOutAttackGroupCutInPanel GetCutInPanel(int cutNumber)
        {
            // Accepts 0 to MaxCutNumber inclusive; outside that range it logs and returns null
            // rather than throwing.
            if(cutNumber < 0 || cutNumber > MaxCutNumber)
            {
                Debug.LogError($"잘못된 번호의 컷을 얻어오려 했습니다.");
                return null;
            }

            return this.cutInPanels[cutNumber];
        }

        private void CollectCuts()
        {
            // Matching uses Contains, so any transform returned by FindChilds with the prefix
            // anywhere in its name counts as a cut, the _Main one included.
            this.allCuts = cutContainerGameObject.transform.FindChilds<Transform>().Where((tr) => tr.name.Contains(this.CutInPrefix)).ToList();
        }

        private string MainTargetCutName() => $"{this.CutInPrefix}_Main";
        /// <summary>
        /// Reads the characters after the prefix length, so the name is expected to start with the
        /// prefix; -1 is passed to ToInt as its fallback.
        /// </summary>
        private int GetCutNumber(string cutName) => cutName.Substring(this.CutInPrefix.Length).ToInt(-1);
        
    }
    
    /// <summary>
    /// 각성 일격 컷인연출의 컷인 컷 오브젝트 하나를 담당함.
    /// </summary>
    partial class AllOutAttackGroupCutInPanel
    {
        private UnityEngine.UI.Image backgroundImageComponent;
        private CardDataImageResolution backgroundImageResolution;
        private AllOutAttackSequenceDataGetter sequenceDataGetter;
        
        public AllOutAttackGroupCutInPanel(GameObject cutGameObject, int cutNumber)
        {
            this.sequenceDataGetter = new AllOutAttackSequenceDataGetter();
            this.cutGameObject = cutGameObject;
            this.CutNumber = cutNumber;
            // Starts empty so callers can tell that no character has been loaded yet.
            this.CurrentLoadedCharacterName = string.Empty;
            this.Initialize();
        }
        
        public RectTransform CutInRectTransform { get; private set; }
        public RectTransform CharacterRectTransform => this.characterImageGenerater.RectTransform;
        public RectTransform BackgroundRectTransform => this.backgroundImageComponent.rectTransform;
        public int CutNumber { get; private set; }
        public bool IsInitialized { get; private set; }
        public string CurrentLoadedCharacterName { get; private set; }

        /// <summary>
        /// IsInitialized becomes true only when both a CharacterImageGenerater child and a child
        /// Image named Background are found; if either is missing, SetPanelImage does nothing for
        /// this panel.
        /// </summary>
        void Initialize()
        {
            this.CutInRectTransform = this.cutGameObject.GetComponent<RectTransform>();

            this.characterImageGenerater = this.cutGameObject.GetComponentInChildren<CharacterImageGenerater>();
            if (this.characterImageGenerater == null)
            {
                Debug.LogWarning($"{this.cutGameObject.name} 가 CharacterImageGenerater 컴포넌트를 갖고있지 않습니다. 프리팹을 확인해주세요");
                return;
            }

            backgroundImageComponent = this.cutGameObject.FindChildByName<UnityEngine.UI.Image>("Background");
            if(backgroundImageComponent == null)
            {
                Debug.LogWarning($"AllOutAttackGroupCutInPanel : 배경 이미지를 적용할 게임오브젝트를 찾지 못했습니다.");
                return;
            }

            this.IsInitialized = true;
        }

        public void SetPanelImage(string characterName, bool useFxImages)
        {
            if (this.IsInitialized == false) return;
            this.characterImageGenerater.SetCharacterImage(characterName, useFxImages);

            // The resolution reported by the loader is kept in backgroundImageResolution alongside
            // the sprite.
            this.backgroundImageComponent.sprite = AssetBundleManager.LoadCardAsset<Sprite>(characterName, $"bg", out backgroundImageResolution);
            this.CurrentLoadedCharacterName = characterName;
        }
        
        /// <summary>
        /// Position and scale are assigned outright before any adaptive shift, so a second call
        /// replaces the earlier shift instead of stacking on it; this relies on the character image
        /// generator found in Initialize.
        /// </summary>
        public void SetOffset(BattleLineAttackCutOffset offset)
        {
            this.CharacterRectTransform.localPosition = offset.Position;
            this.CharacterRectTransform.localScale = offset.Scale;

            // 해상도에 따른 이미지 오프셋
            if (offset.IsResolutionHeightAdaptive)
            {
                var screenSizeUtility = new AllOutAttackScreenSizeUtility();
                
                // Subtracting half the scaled base size turns the position into an offset from the
                // screen centre.
                var positionInBaseScreenSpace = screenSizeUtility.CalculatePositionInBaseScreenSpace(CharacterRectTransform.transform.position)
                    - screenSizeUtility.ScaledBaseScreenSize * 0.5f;
                
                // Only screens taller than the base size shift anything; with a scaled height 80
                // above the base and the default factor 0.5 the shift reaches 40 units.
                float heightDiff = Mathf.Max(0, screenSizeUtility.ScaledBaseScreenSize.y - screenSizeUtility.BaseScreenSize.y);
                float heightAdapedFactor = heightDiff * this.sequenceDataGetter.GetExtraKey(AllOutAttackExtraKeyType.AllOutAttackResolutionHeightAdaptiveFactor, true).GetFloat(0.5f);
                // The y component of the normalised centre offset sets both direction and
                // strength: a character straight above centre moves up the full 40, one straight
                // below moves down 40, and one off to the side moves less.
                Vector3 additionalOffset = new Vector3(0f, positionInBaseScreenSpace.normalized.y * heightAdapedFactor, 0f);
                this.CharacterRectTransform.localPosition += additionalOffset;
            }
        }
    }
}
