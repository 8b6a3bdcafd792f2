// Stand-in for DevToDev's custom event parameters (DevToDev.CustomEventParams): keeps the named values.
using System.Collections.Generic;

namespace DevToDev
{
    public class CustomEventParams
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void AddParam(string key, int value)
        {
            Values[key] = value;
        }

        public void AddParam(string key, string value)
        {
            Values[key] = value;
        }
    }
}
