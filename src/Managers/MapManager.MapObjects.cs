using SyvaNix.SomethingIO.Components;
using Common;

namespace SyvaNix.SomethingIO.Managers
{
    public partial class MapManager
    {
        /// <summary>
        /// Collects the map objects that are active in the loaded scene. A fridge is also a cart,
        /// so fridges go only into AllFridges.
        /// </summary>
        private void InitMapObjects()
        {
            FindObjectsOfType<FoodCart>().ForEach(cart =>
            {
                if (!(cart is FoodFridge))
                    _contract.AllCarts.Add(cart);
            });
            FindObjectsOfType<FoodFridge>().ForEach(fridge => _contract.AllFridges.Add(fridge));
            FindObjectsOfType<FloorTile>().ForEach(tile => _contract.AllTiles.Add(tile));
            FindObjectsOfType<CollidableMesh>().ForEach(mesh => _contract.AllCollidableMeshes.Add(mesh));
        }
    }
}
