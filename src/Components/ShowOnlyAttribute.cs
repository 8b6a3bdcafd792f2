using System;

namespace SyvaNix.SomethingIO
{
    /// <summary>
    /// Marks a serialized field as shown in the inspector but not editable there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowOnlyAttribute : Attribute
    {
    }
}
