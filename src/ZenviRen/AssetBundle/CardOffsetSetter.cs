/*
 * Keeps an inspector-serialized array of per-card display adjustments (offset, rotation, flip
 * flag, scale) keyed by card name, each also storing that card's asset bundle name. Lookups by
 * card name or by bundle name return the first match, or a fresh default entry when nothing
 * matches, so callers never receive null. SetOffsetData updates the first entry with the given
 * name or appends a new entry by growing the array one slot. In both cases it recomputes the
 * bundle name through AssetBundleManager.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    [Serializable]
    public class CardOffsetSetter
    {
        [SerializeField]
        private CardOffsetSetterData[] dataArray;

        public CardOffsetSetterData[] Data
        {
            get { return dataArray; }
            private set { }
        }

        /// <summary>
        /// Starts with an empty array so lookups and HasCardNameOf work before any serialized data
        /// is assigned.
        /// </summary>
        public CardOffsetSetter() => dataArray = new CardOffsetSetterData[0];

        public CardOffsetSetterData GetOffsetData(string cardName)
        {
            var data = dataArray.FirstOrDefault((data) => data.CardName == cardName);
            // The default entry is not stored in the array, so editing it has no effect on the
            // saved data.
            return data ?? new CardOffsetSetterData();
        }

        public CardOffsetSetterData GetOffsetDataByCardAssetBundleName(string cardAssetBundleName)
        {
            var data = dataArray.FirstOrDefault((data) => data.CardAssetBundleName == cardAssetBundleName);
            return data ?? new CardOffsetSetterData();
        }

        public void SetOffsetData(string cardName, CardOffsetSetterTransform value)
        {
            if (HasCardNameOf(cardName))
                SetCorrespondData(cardName, value);
            else
                Add(cardName, value);
        }

        bool HasCardNameOf(string cardName)
        {
            for (int i = 0; i < dataArray.Length; ++i)
            {
                if (dataArray[i].CardName == cardName)
                    return true;
            }

            return false;
        }

        public List<string> PopulateCardNames()
        {
            var cardNames = from data in dataArray
                            select data.CardName;
            return cardNames.ToList();
        }

        void SetCorrespondData(string cardName, CardOffsetSetterTransform transform)
        {
            var data = dataArray.FirstOrDefault(data => data.CardName == cardName);
            if (data != null)
            {
                // The bundle name is recomputed on every update, keeping it aligned with the card
                // name's current mapping.
                data.CardAssetBundleName = AssetBundleManager.BundleNameOfCardData(cardName);
                data.Transform = transform;
            }
        }

        void Add(string cardName, CardOffsetSetterTransform transform)
        {
            ExtendDataArray();

            dataArray[dataArray.Length - 1] = new CardOffsetSetterData
            {
                CardName = cardName,
                CardAssetBundleName = AssetBundleManager.BundleNameOfCardData(cardName),
                Transform = transform
            };
        }

        void ExtendDataArray()
        {
            // Copies the array and adds exactly one slot per new card; Add then fills that last
            // slot.
            Array.Resize(ref dataArray, dataArray.Length + 1);
        }
    }

    [Serializable]
    public class CardOffsetSetterData
    {
        public string CardName = string.Empty;
        public string CardAssetBundleName = string.Empty;
        public CardOffsetSetterTransform Transform = new CardOffsetSetterTransform();
    }

    [Serializable]
    public class CardOffsetSetterTransform
    {
        public Vector2 Offset;
        public float Rotation;
        public bool Reverse;
        /// <summary>
        /// Defaults to 1 so a new entry keeps the card at its normal size, while Offset and
        /// Rotation default to zero.
        /// </summary>
        public float Scale = 1.0f;
    }
}
