/*
 * A leader-style card layout that fills a small and a large character box, and a nested stage
 * layout, from the same card data, on top of the base card image. Set passes the data to the base
 * with a penalty ratio of 0. UpdateCharacterBox then loads the character sprite into both boxes
 * and applies that card's scale, position and background color from an offset record.
 * GetOffsetData reads those values back from the live boxes into a new record. ExecuteInEditMode
 * makes the component run in the editor as well.
 */
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CardViewEtcLayout : CardViewLayout
{
    protected Image SmallBoxCharacter;
    protected Image LargeBoxCharacter;
    protected Image SmallBoxBackground;
    protected Image LargeBoxBackground;

    protected CardViewLayout StageCharacterLayout;
    public CardViewLayout StageLayout { get => StageCharacterLayout; }
    public RectTransform SmallCharacterRect { get => SmallBoxCharacter.rectTransform; }
    public RectTransform LargeCharacterRect { get => LargeBoxCharacter.rectTransform; }

    Color backgroundColor;
    /// <summary>
    /// The setter pushes the color to both box backgrounds, so assigning it restyles both at once.
    /// </summary>
    public Color BackgroundColor
    {
        get { return backgroundColor; }
        set
        {
            backgroundColor = value;
            SmallBoxBackground.color = backgroundColor;
            LargeBoxBackground.color = backgroundColor;
        }
    }

    public override CardViewType ViewType { get { return CardViewType.Leader; } }

    protected override void OnInitialize()
    {
        SceneObject("Character", out CharacterImage);
        SceneObject("Character", out CharacterResize);
        SceneObject("Background", out BackgroundImage);
        SceneObject("Background", out BackgroundResize);
        SceneObject("FxRoot", out FxRoot);

        // A nested CardViewLayout inside the stage scroll item; Set forwards the same data to it.
        SceneObject("CampainStageScrollItem/Button/CharacterMask/CARD_Leader", out StageCharacterLayout);
        Asset("Prefabs/UI/Card/CARD_Leader_FX", ref FxPrefab);


        SceneObject("SmallCharacterBox/Mask/Figure", out SmallBoxCharacter);
        SceneObject("LargeCharacterBox/Mask/Figure", out LargeBoxCharacter);
        SceneObject("SmallCharacterBox/Back", out SmallBoxBackground);
        SceneObject("LargeCharacterBox/Back", out LargeBoxBackground);
    }

    /// <summary>
    /// The penalty argument is ignored; both the base and the stage layout receive 0.
    /// </summary>
    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        base.Set(data, level, 0);

        UpdateCharacterBox();
        StageCharacterLayout.Set(data, level, 0);
    }

    void UpdateCharacterBox()
    {
        // The offset record is looked up by card name, not by the temporary image name.
        CharacterBoxOffsetData characterBoxOffsetData = CardDataRepository.FindCharacterBoxOffsetData(Data.name);
        // A non-empty tempImage replaces the card name as the sprite's asset key for both boxes.
        if (!Data.tempImage.IsNullOrEmpty())
        {
            SmallBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.tempImage, "character");
            LargeBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.tempImage, "character");
        }
        else
        {
            SmallBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.name, "character");
            LargeBoxCharacter.sprite = AssetBundleManager.LoadCardAsset<Sprite>(Data.name, "character");
        }
        // Both figures are resized to a fixed height before the record's scale is applied, so the
        // stored scales are relative to that height.
        SmallBoxCharacter.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
        LargeBoxCharacter.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
        SmallCharacterRect.localScale = characterBoxOffsetData.CharacterSmallScale.ToVector3();
        LargeCharacterRect.localScale = characterBoxOffsetData.CharacterLargeScale.ToVector3();
        SmallBoxCharacter.rectTransform.anchoredPosition = characterBoxOffsetData.FigurePositionSmall;
        LargeBoxCharacter.rectTransform.anchoredPosition = characterBoxOffsetData.FigurePositionLarge;
        BackgroundColor = characterBoxOffsetData.BackgroundColor;
    }

    public CharacterBoxOffsetData GetOffsetData()
    {
        // The constructor takes the large position first, then the small position, the color, the
        // large scale and the small scale.
        CharacterBoxOffsetData data = new CharacterBoxOffsetData(
            Data.name,
            LargeCharacterRect.anchoredPosition,
            SmallCharacterRect.anchoredPosition,
            BackgroundColor,
            LargeBoxCharacter.rectTransform.localScale,
            SmallBoxCharacter.rectTransform.localScale);

        return data;
    }
}
