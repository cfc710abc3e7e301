using EvtaRel.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.Data;

namespace Program.Tests.Data
{
    public class CardViewTests
    {
        [Fact]
        public void CardsWithoutViewRowsAreDrawnAsLaidOut()
        {
            DB.PreAssetBundleInit();
            var cards = DB.CardDataRepository;

            // Card views read these without null checks, so a card with no row still gets one.
            var view = cards.FindCardViewData("ThorThorOdinson", CardViewType.Hand);
            Assert.Equal(Vector2.one, view.CharacterScale.ToVector2());
            Assert.Equal(Vector2.one, view.BackgroundScale.ToVector2());
            Assert.Equal(0, view.FxCount);
            // The key tells views of one card apart, so a view type change redraws the card.
            Assert.NotEqual(view.Key, cards.FindCardDetailViewData("ThorThorOdinson").Key);
            Assert.Equal(Vector2.zero, cards.FindCardViewFaceData("ThorThorOdinson").FacePosition.ToVector2());
            Assert.Empty(cards.GetRelationData("ThorThorOdinson").Allies);

            // The character search lists melee and range characters only, with their shown names.
            var characters = cards.GetAllLocalizedCharacterCardNames();
            Assert.Contains("Thor:ThorThorOdinson", characters);
            Assert.DoesNotContain(characters, x => x.EndsWith(":SpiderManPeterParker") || x.EndsWith(":MassiveEarthquake"));
            Assert.Contains(cards.GetAllLocalizedCardNames(), x => x.EndsWith(":MassiveEarthquake"));
        }

        [Fact]
        public void ACardImageDrawsPlainOnceItsEffectIsTurnedOff()
        {
            // A card image with its effect, as the card view prefabs hold it.
            var image = new GameObject("Character", typeof(RectTransform)).AddComponent<Image>();
            var effect = image.gameObject.AddComponent<UIEffect>();
            Assert.NotSame(Graphic.defaultGraphicMaterial, image.material);

            effect.enabled = false;
            Assert.Same(Graphic.defaultGraphicMaterial, image.material);
        }
    }
}
