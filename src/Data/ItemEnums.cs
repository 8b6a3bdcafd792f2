namespace SyvaNix.SomethingIO.Data
{
    /// <summary>
    /// Picks an item's colours (ItemsData.itemViewSettingsByQuality); Gray items are shown plain.
    /// </summary>
    public enum ItemQuality
    {
        Common,
        Gray
    }

    /// <summary>
    /// A skin's rarity, which sets its coin price in the local store.
    /// </summary>
    public enum SkinRarity
    {
        Vegan,
        Uncommon,
        Top,
        Best,
        Epic
    }

    /// <summary>
    /// The page a skin is listed on in the store, pages in this order.
    /// </summary>
    public enum SkinCategory
    {
        Classic,
        Special,
        Premium
    }
}
