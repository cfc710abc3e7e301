/*
 * Shows a card illustration with a movable face pivot whose position is stored in units of the
 * character image's scale and offset. SetFaceData loads the face position kept for the card, and
 * GetFaceData returns the current one for saving.
 */
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using EvtaRel.Data;
using Melvezo;

[ExecuteInEditMode]
public class CardViewIllustFaceLayout : CardViewLayout
{
    protected RectTransform FacePivot;

    protected Vector2 originalFacePosition;

    public override CardViewType ViewType
    {
        get { return CardViewType.Illust; }
    }

    public Vector2 FacePosition
    {
        get
        {
            var p = FacePivot.anchoredPosition;
            // Inverts the setter: with scale (2,2), offset (10,0) and a face position of (5,5),
            // the pivot sits at (20,10), and reading it gives ((20-10)/2, (10-0)/2) = (5,5).
            return new Vector2((p.x - CharacterOffset.x) / CharacterScale.x, (FacePivot.anchoredPosition.y - CharacterOffset.y) / CharacterScale.y);
        }
        set
        {
            FacePivot.anchoredPosition = new Vector2(CharacterScale.x * value.x + CharacterOffset.x, CharacterScale.y * value.y + CharacterOffset.y);
        }
    }


    protected override void OnInitialize()
    {
        this.SceneObject("Character", out CharacterImage);
        this.SceneObject("Character", out CharacterResize);
        this.SceneObject("Background", out BackgroundImage);
        this.SceneObject("Background", out BackgroundResize);
        this.SceneObject("FxRoot", out FxRoot);
        this.SceneObject("FacePivot", out FacePivot);
        this.Asset("Prefabs/UI/Card/CARD_Illust_FX", ref FxPrefab);
    }

    public override void Set(CardData data, int level = 1, int aIPenaltyAddStatRatioAIPenalty = 0)
    {
        base.Set(data, level);

        SetFaceData(data);
    }

    public void SetFaceData(CardData data)
    {
        // The face position is looked up by card name, after base.Set has applied the character's
        // scale and offset.
        originalFacePosition = CardDataRepository.FindCardViewFaceData(data.name).FacePosition.ToVector2();

        this.FacePosition = originalFacePosition;
    }

    public void UpdateFaceData()
    {
        // Places the pivot for the stored position under the current character scale and offset,
        // then reads the position back through FacePosition.
        FacePivot.anchoredPosition = new Vector2(originalFacePosition.x * CharacterScale.x + CharacterOffset.x, originalFacePosition.y * CharacterScale.y + CharacterOffset.y);
        originalFacePosition = FacePosition;
    }

    public CardViewFaceData GetFaceData()
    {
        return new CardViewFaceData(Data.name, this.FacePosition);
    }
}
