using System;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaRel.Data
{
    /// <summary>
    /// How a card's art is laid out in one kind of card view: the character's and the
    /// background's offset and scale, and the effect layers drawn over them. Key names the card
    /// and the view; Hash changes whenever the layout does.
    /// </summary>
    public class CardViewData
    {
        public string Key;
        public SerializableVector2 CharacterOffset;
        public SerializableVector2 CharacterScale = new SerializableVector2(1f, 1f);
        public SerializableVector2 BackgroundOffset;
        public SerializableVector2 BackgroundScale = new SerializableVector2(1f, 1f);
        public CardViewFxData[] Fx;

        public CardViewData()
        {
        }

        public CardViewData(string cardName, CardViewType viewType, Vector2 characterOffset, Vector2 characterScale,
                            Vector2 backgroundOffset, Vector2 backgroundScale, CardViewFxData[] fx)
        {
            Key = MakeKey(cardName, viewType);
            CharacterOffset = characterOffset;
            CharacterScale = characterScale;
            BackgroundOffset = backgroundOffset;
            BackgroundScale = backgroundScale;
            Fx = fx;
        }

        public static string MakeKey(string cardName, CardViewType viewType)
        {
            return cardName + "/" + viewType;
        }

        [JsonIgnore]
        public int FxCount
        {
            get { return Fx == null ? 0 : Fx.Length; }
        }

        [JsonIgnore]
        public int Hash
        {
            get
            {
                var hash = HashCode.Combine(Key, CharacterOffset.ToVector2(), CharacterScale.ToVector2(),
                                            BackgroundOffset.ToVector2(), BackgroundScale.ToVector2());
                for (var i = 0; i < FxCount; ++i)
                    hash = HashCode.Combine(hash, Fx[i].Path, Fx[i].BlendMode, Fx[i].Offset.ToVector2(), Fx[i].Scale.ToVector2(),
                                            Fx[i].Displacement, Fx[i].IsAttached);
                return hash;
            }
        }
    }

    /// <summary>
    /// An effect layer of a card view: the sprite at Path ("card name/asset"), how it blends, where
    /// it sits, and whether it moves with the character.
    /// </summary>
    public class CardViewFxData
    {
        public string Path;
        public BlendMode BlendMode;
        public SerializableVector2 Offset;
        public SerializableVector2 Scale = new SerializableVector2(1f, 1f);
        public float Displacement;
        public bool IsAttached;

        public CardViewFxData()
        {
        }

        public CardViewFxData(string path, BlendMode blendMode, Vector2 offset, Vector2 scale, float displacement, bool isAttached)
        {
            Path = path;
            BlendMode = blendMode;
            Offset = offset;
            Scale = scale;
            Displacement = displacement;
            IsAttached = isAttached;
        }
    }

    /// <summary>
    /// Where the character's face is on the card art, from the art's centre.
    /// </summary>
    public class CardViewFaceData
    {
        public string Name;
        public SerializableVector2 FacePosition;

        public CardViewFaceData()
        {
        }

        public CardViewFaceData(string name, Vector2 facePosition)
        {
            Name = name;
            FacePosition = facePosition;
        }
    }

    /// <summary>
    /// How a character sits in the dialogue boxes of the cutscenes: its scale and position in the
    /// small and the large box, and the box's colour.
    /// </summary>
    public class CharacterBoxOffsetData
    {
        public string Name;
        public SerializableVector3 CharacterSmallScale;
        public SerializableVector3 CharacterLargeScale;
        public SerializableVector2 FigurePositionSmall;
        public SerializableVector2 FigurePositionLarge;
        public Color BackgroundColor;

        public CharacterBoxOffsetData()
        {
        }

        public CharacterBoxOffsetData(string name, Vector2 figurePositionLarge, Vector2 figurePositionSmall, Color backgroundColor,
                                      Vector3 characterLargeScale, Vector3 characterSmallScale)
        {
            Name = name;
            FigurePositionLarge = figurePositionLarge;
            FigurePositionSmall = figurePositionSmall;
            BackgroundColor = backgroundColor;
            CharacterLargeScale = new SerializableVector3 { x = characterLargeScale.x, y = characterLargeScale.y, z = characterLargeScale.z };
            CharacterSmallScale = new SerializableVector3 { x = characterSmallScale.x, y = characterSmallScale.y, z = characterSmallScale.z };
        }
    }
}
