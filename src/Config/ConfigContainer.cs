using UnityEngine;

namespace SyvaNix.SomethingIO
{
    /// <summary>
    /// A config asset: game rules (Core), presentation (View) and developer overrides (Dev).
    /// </summary>
    public class ConfigContainer : ScriptableObject
    {
        public CoreData Core;
        public ViewData View;
        public DevData Dev;
    }
}
