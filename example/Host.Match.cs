using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Example
{
    public static partial class Host
    {
        /// <summary>The player prefab the object manager clones for the player and every bot.</summary>
        static partial void BuildMatchPrefabs(GameObject prefabs, GameObject root)
        {
            var player = Child(prefabs, "PlayerPrefab");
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
                var point = Child(player, "shapePoint" + i);
                point.transform.localPosition = points[i] * 0.5f + Vector3.up * 0.1f;
                Set(point.AddComponent<SkinShapePoint>(), "_isCenter", i == 0);
            }
            Set(root.GetComponentInChildren<ObjectManager>(true), "_prefabs", new PrefabsSet { PlayerPrefab = player });
        }

        /// <summary>
        /// The match screen's timer sits in its top panel, the start countdown in its prepare panel;
        /// its debuff icons are spawned into their panel from a prefab holding the icon's images and energy colours.
        /// </summary>
        static partial void BuildMatchWindows(GameObject prefabs, List<UIBase> menus)
        {
            var gameMain = menus.OfType<UIGameMain>().Single();
            foreach (var (panel, text) in new[] { ("topPanel", "timeText"), ("preparePanel", "startCountdownText") })
            {
                Part<Text>(gameMain, Block(gameMain, gameMain.gameObject, "_" + panel), "_" + text);
            }
            Part<Transform>(gameMain, gameMain.gameObject, "_debuffPanel");
            var debuff = Child<UIDebuff>(prefabs, "DebuffPrefab");
            Set(gameMain, "_debuffPrefab", debuff.gameObject);
            var glow = Part<Image>(debuff, debuff.gameObject, "_glowEffectImage");
            Set(debuff, "_glowEffect", glow.gameObject.AddComponent<UIGlowFromAlpha>());
            Part<Image>(debuff, debuff.gameObject, "_debuffImage");
            Part<Image>(debuff, debuff.gameObject, "_frameImage");
            Set(debuff, "_energyColors", new[] { Color.yellow, Color.cyan, Color.white });
        }
    }
}
