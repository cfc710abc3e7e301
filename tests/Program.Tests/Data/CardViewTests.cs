using EvtaRel.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZenviRen.Data;
using ZenviRen.UI.MVLayoutGroup;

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

        [Fact]
        public void ACardBookRowMakesRoomWhenItsTeamGroupWidens()
        {
            // A row 200 wide, like a card book item's team row: a team group that fits its width to
            // its 30-wide icons, and a 20-wide part after it.
            var row = new GameObject("Row", typeof(RectTransform));
            row.SetActive(false);
            ((RectTransform)row.transform).sizeDelta = new Vector2(200f, 30f);
            row.AddComponent<MVHorizontalLayoutGroup>();
            var team = RowPart("TeamGroup", row.transform, 0f);
            var teamGroup = team.gameObject.AddComponent<MVHorizontalLayoutGroup>();
            typeof(MVHorizontalLayoutGroup).GetField("updateHorizontalFit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(teamGroup, true);
            RowPart("Icon", team, 30f);
            var next = RowPart("Next", row.transform, 20f);
            row.SetActive(true);
            Assert.Equal(-100f + 30f + 10f, next.localPosition.x);

            // A second icon widens the team, and the part after it moves right by as much.
            RowPart("Icon", team, 30f);
            teamGroup.UpdateAlign();
            Assert.Equal(60f, team.sizeDelta.x);
            Assert.Equal(-100f + 60f + 10f, next.localPosition.x);
        }

        static RectTransform RowPart(string name, Transform parent, float width)
        {
            var part = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            part.SetParent(parent, false);
            part.sizeDelta = new Vector2(width, 30f);
            return part;
        }
    }
}
