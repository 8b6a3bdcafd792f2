namespace SyvaNix.SomethingIO.Items
{
    /// <summary>
    /// A kind of store item; its name plus "Item" is the catalog's ItemClass (e.g. "SkinItem").
    /// </summary>
    public enum ItemType
    {
        Skin,
        Crest,
        Map
    }
}
