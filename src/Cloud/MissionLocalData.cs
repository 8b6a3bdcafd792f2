using System;

namespace SyvaNix.SomethingIO.Cloud
{
    /// <summary>
    /// A mission's record on the device, for SaveSystem.SaveMissionsData; nothing saves or reads
    /// one yet, so it holds no fields.
    /// </summary>
    [Serializable]
    public class MissionLocalData
    {
    }
}
