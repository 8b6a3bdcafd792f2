namespace SyvaNix.SomethingIO.UI
{
    /// <summary>
    /// Catalog item classes; the name is compared with ItemInstance/ItemPreview.ItemClass.
    /// </summary>
    public enum ItemClass
    {
        MapItem
    }
}
