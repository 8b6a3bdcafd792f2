namespace SyvaNix.SomethingIO
{
    /// <summary>
    /// A skin's model: ItemsData maps each skin id to one, and ViewData.Skins holds its prefab.
    /// </summary>
    public enum SkinTypes
    {
        Classic,
        Cheese,
        Double,
        Chicken,
        Fish,
        Veggie,
        Golden,
        Spicy,
        Bacon,
        Mushroom,
        BlueCheese,
        Bbq,
        Black,
        Royal,
        Mega,
        Monster,
        Space
    }
}
