// Stand-in for DevToDev's custom event parameters (DevToDev.CustomEventParams): nothing reads them, so it keeps nothing.
namespace DevToDev
{
    public class CustomEventParams
    {
        public void AddParam(string key, int value)
        {
        }

        public void AddParam(string key, string value)
        {
        }
    }
}
