// Stand-in for UniRx's Unit: the empty value carried by ReactiveCommand and FromCoroutine.
namespace UniRx
{
    public struct Unit
    {
        public override string ToString()
        {
            return "()";
        }
    }
}
