/*
 * Declares the store contract: commands carry purchase and restore requests in, and reactive
 * properties carry the catalog and two initialization flags out, while PurchaseData pairs one item
 * with callbacks for success and failure.
 */
using System;
using Common;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UniRx;
using System.Collections.Generic;

namespace SyvaNix.SomethingIO.Cloud
{
    public class PurchaseData
    {
        public ItemPreview ItemPreview;
        public Action OnSuccess;
        public Action OnError;
    }

    public class CStoreController : Contract<CStoreController>
    {
        /// <summary>
        /// Unlike the other members this is neither readonly nor initialized here, so it stays null
        /// until something assigns it.
        /// </summary>
        [Output]
        public ReadOnlyReactiveProperty<List<ItemPreview>> CatalogItems;

        [Input]
        public readonly ReactiveCommand<PurchaseData> PurchaseItem = new ReactiveCommand<PurchaseData>();

        [Input]
        public readonly ReactiveCommand RestorePurchases = new ReactiveCommand();

        [Output]
        public readonly BoolReactiveProperty CatalogIsInitialized = new BoolReactiveProperty();
        [Output]
        public readonly BoolReactiveProperty UnityIAPIsInitialized = new BoolReactiveProperty();
    }
}
