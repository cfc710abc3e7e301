/*
 * Builds an illustration from stacked Image layers under this object: a background, a character
 * and one layer per fx entry. The layers are created on demand and excluded from editor saves. Set
 * takes sprite names from the card's tempImage when that is non-empty, otherwise from the card
 * name. It then falls back to "Dummy" sprites for any layer left without a sprite, and applies the
 * fx sprites and blend modes. SetupLayers runs first so the layer lists cover every fx index.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class IllustView : UIBehaviour
{
    #region Fields

    private Image backgroundImage;
    private Image characterImage;
    private List<Image> fxImages;
    private List<UIEffect> fxEffects;

    #endregion

    #region Methods

    public void Set(CardData data, CardViewData viewData)
    {
        // Layers must exist before SetImage writes to them.
        SetupLayers(viewData.FxCount);

        if (data.tempImage.IsNullOrEmpty() == false)
        {
            if (data.progress == Progress.Completed)
            {
                // Logs the error but still uses the temp image.
                Debug.LogError("Using TempImage as Completed State");
            }

            // tempImage 경로에 이미지가 있을 경우
            SetImage(backgroundImage, data.tempImage + "/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
            SetImage(characterImage, data.tempImage + "/character", viewData.CharacterOffset, viewData.CharacterScale);
        }
        else
        {
            // tempImage 경로에 이미지가 없을 경우
            SetImage(backgroundImage, data.name + "/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
            SetImage(characterImage, data.name + "/character", viewData.CharacterOffset, viewData.CharacterScale);
        }

        // Falls back to dummy sprites when the asset load left the sprite null.
        if (backgroundImage.sprite == null)
        {
            SetImage(backgroundImage, "Dummy" + "/bg", viewData.BackgroundOffset, viewData.BackgroundScale);
        }

        if (characterImage.sprite == null)
        {
            SetImage(characterImage, "Dummy" + "/character", viewData.BackgroundOffset, viewData.BackgroundScale);
        }

        for (var i = 0; i < viewData.FxCount; i++)
        {
            var fx = viewData.Fx[i];

            SetImage(fxImages[i], fx.Path, fx.Offset, fx.Scale);
            fxEffects[i].BlendMode = fx.BlendMode;
        }
    }

    public void Set(global::EvtaRel.Card card)
    {
        Set(card.CardData, card.CardIllustViewData);
    }

    private void SetupLayers(int fxCount)
    {
        // The == false test uses Unity's object-to-bool conversion, so destroyed layers are
        // recreated as well.
        if (backgroundImage == false)
        {
            backgroundImage = AddLayer("Background");
        }

        if (characterImage == false)
        {
            characterImage = AddLayer("Character");
        }

        if (fxImages == null)
        {
            // No fx lists are created until an fx is first needed.
            if (fxCount == 0)
            {
                return;
            }

            fxImages = new List<Image>();
            fxEffects = new List<UIEffect>();
        }

        // Walks the larger count so that leftover layers are hidden; with 3 existing layers and
        // fxCount 1, Fx_0 stays active while Fx_1 and Fx_2 are deactivated.
        var maxCount = Mathf.Max(fxImages.Count, fxCount);

        for (var i = 0; i < maxCount; i++)
        {
            if (fxImages.Count < i + 1)
            {
                var image = AddLayer("Fx_" + i);
                fxImages.Add(image);
                fxEffects.Add(image.GetOrAddComponent<UIEffect>());
            }

            if (fxImages[i] == false)
            {
                fxImages[i] = AddLayer("Fx_" + i);
                fxEffects[i] = fxImages[i].GetOrAddComponent<UIEffect>();
            }

            fxImages[i].SetActive(i < fxCount);
        }
    }

    private Image AddLayer(string layerName)
    {
        var go = new GameObject(layerName, typeof(Image));
        go.transform.SetParent(transform, false);
        // Keeps layers created in edit mode (ExecuteInEditMode) out of saved scenes.
        go.hideFlags = HideFlags.DontSaveInEditor;

        return go.GetComponent<Image>();
    }

    private void SetImage(Image image, string spritePath, PointF position, PointF scale)
    {
        // The path is split on directory separators and its first two parts are passed to the
        // loader; "Dummy/bg" gives "Dummy" and "bg".
        var split = spritePath.Split(Separator.DIRECTORY_SEPARATORS);
        image.sprite = AssetBundleManager.LoadCardAsset<Sprite>(split[0], split[1]);
        // The image is resized to a fixed height before the offset and scale are applied.
        image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
        image.raycastTarget = false;
        image.transform.localPosition = position.ToVector2();
        image.transform.localScale = scale.ToVector2();
    }

    #endregion
}
