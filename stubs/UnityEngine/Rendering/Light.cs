// Stand-in for UnityEngine.Light: a scene light the game only lists.
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
