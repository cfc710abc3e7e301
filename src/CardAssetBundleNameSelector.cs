/*
 * Holds one inspector-serialized card asset bundle name, read through a property whose empty
 * setter discards writes.
 */
using System;

using UnityEngine;

[Serializable]
public class CardAssetBundleNameSelector
{
    [SerializeField]
    private string selectedCardAssetBundleName;

    public string SelectedCardAssetBundleName
    {
        get { return selectedCardAssetBundleName; }
        private set { }
    }
}
