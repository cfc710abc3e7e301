/*
 * Holds an inspector-serialized array of card asset bundle names, exposed through a read-only
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    [Serializable]
    public class CardAssetBundleNameMultiSelector
    {
        [SerializeField]
        private string[] selectedCardAssetBundleNames;

        public List<string> SelectedCardAssetBundleNames
        {
            // ToList builds a new list on every read, so changing the returned list leaves the
            // serialized array untouched.
            get { return selectedCardAssetBundleNames.ToList(); }
            private set { }
        }
    }
}
