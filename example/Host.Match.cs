using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static partial class Host
    {
        /// <summary>The player prefab the object manager clones for the player and every bot.</summary>
        static partial void BuildMatchPrefabs(GameObject prefabs, GameObject root)
        {
            var player = new GameObject("PlayerPrefab");
            player.transform.SetParent(prefabs.transform, false);
            var body = player.AddComponent<Rigidbody>();
            // The fall is CustomGravityComponent's; the body stays level on the floor.
            body.useGravity = false;
            body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            player.AddComponent<NavMeshAgent>().enabled = false;
            player.AddComponent<PlayerInfoComponent>();
            player.AddComponent<PlayerViewComponent>();
            player.AddComponent<PlayerInfoDisplayComponent>();
            player.AddComponent<PlayerAnimationComponent>();
            player.AddComponent<PlayerCollisionsComponent>();
            player.AddComponent<CustomGravityComponent>().enabled = false;
            // The floor probes: the centre and four around it, outside the skin stages.
            var points = new[] { Vector3.zero, Vector3.forward, Vector3.forward * -1f, Vector3.right * -1f, Vector3.right };
            for (var i = 0; i < points.Length; i++)
            {
                var point = new GameObject("shapePoint" + i);
                point.transform.SetParent(player.transform, false);
                point.transform.localPosition = points[i] * 0.5f + Vector3.up * 0.1f;
                Set(point.AddComponent<SkinShapePoint>(), "_isCenter", i == 0);
            }
            Set(root.GetComponentInChildren<ObjectManager>(true), "_prefabs", new PrefabsSet { PlayerPrefab = player });
        }

        static partial void BuildMatchWindows(GameObject prefabs, List<UIBase> menus)
        {
        }
    }
}
