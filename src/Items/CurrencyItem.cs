/*
 * Store entry for a currency pack, built either from a PlayFab preview or directly from a pack
 * entry in ItemsData. Both paths take quality and icon from the pack entry and report the Locked
 * state. The amount comes from the bundle's virtual currency on the preview path, and from a fixed
 * table of pack ids on the entry path.
 */
using SyvaNix.SomethingIO.Cloud;
using SyvaNix.SomethingIO.Data;
using SyvaNix.SomethingIO.Managers;
using UnityEngine;

namespace SyvaNix.SomethingIO.Items
{
    public class CurrencyItem : BaseStoreItem
    {
        public CurrencyPackDataElement currencyPackDataElement;
        public ItemQuality Quality { get; private set; }
        public int CurrencyAmount { get; private set; }

        public override void Init(ItemPreview ip)
        {
            // The pack entry must be assigned before base.Init, which calls GetSprite, and
            // GetSprite reads it.
            currencyPackDataElement = ItemsData.currencyPacks.Find((CurrencyPackDataElement c) => c.currencyPackId == ip.ItemId);
            base.Init(ip);

            // A missing pack entry gives Common quality and a null icon.
            Quality = currencyPackDataElement != null ? currencyPackDataElement.quality : ItemQuality.Common;

            // CurrencyAmount stays 0 unless the preview is a bundle that contains the CO currency;
            // the bundled amount is cast to int.
            if (!ip.IsBundle)
                return;

            if (ip.Bundle.BundledVirtualCurrencies == null)
                return;

            if (ip.Bundle.BundledVirtualCurrencies.ContainsKey(VirtualCurrencyEnum.CO.ToString()))
                CurrencyAmount = (int)ip.Bundle.BundledVirtualCurrencies[VirtualCurrencyEnum.CO.ToString()];
        }

        protected override ItemStoreState GetState(Mission mission)
        {
            return ItemStoreState.Locked;
        }

        protected override Sprite GetSprite(string id)
        {
            if (currencyPackDataElement == null) return null;
            return currencyPackDataElement.currencyPackIcon;
        }

        public CurrencyItem(CurrencyPackDataElement currencyPackDataElement)
        {
            this.currencyPackDataElement = currencyPackDataElement;

            Quality = currencyPackDataElement != null ? currencyPackDataElement.quality : ItemQuality.Common;

            // No preview is set on this path, so only the pack entry supplies the icon.
            Icon = GetSprite("");
            State = GetState(null);

            // The entry must be non-null at this point. Only four pack ids get an amount; for
            // example, the id ending in _2 gives 1100, and any other id leaves CurrencyAmount at
            // 0.
            if (currencyPackDataElement.currencyPackId == "burger_pack_free") CurrencyAmount = 30;
            else if (currencyPackDataElement.currencyPackId == "burger_pack_1") CurrencyAmount = 400;
            else if (currencyPackDataElement.currencyPackId == "burger_pack_2") CurrencyAmount = 1100;
            else if (currencyPackDataElement.currencyPackId == "burger_pack_3") CurrencyAmount = 2500;
        }

        public CurrencyItem()
        {
        }
    }
}
