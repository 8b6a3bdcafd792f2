/*
 * Stores mission definitions as a ScriptableObject asset. Each entry names the statistic it
 * tracks, the value that completes it and a reward item id.
 */
using SyvaNix.SomethingIO.Cloud;
using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO.Data
{
    [System.Serializable]
    public class MissionDataElement
    {
        public string MissionId;
        public string Description;
        public StatisticNameEnum MatchingStat;
        public int RequiredValueToCompleted;
        public string RewardId;
    }

    [CreateAssetMenu(menuName = "Custom/Missions", fileName = "MissionsData", order = 3)]
    public class MissionsData : ScriptableObject
    {
        [Header("Missions")]
        public List<MissionDataElement> missions;
    }
}
