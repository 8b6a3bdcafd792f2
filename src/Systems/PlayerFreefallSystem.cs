/*
 * Every second frame, checks the height of all players: below -5 a player is flagged underfloor,
 * and below -25 it is respawned. Respawning clears the falling and underfloor flags and marks the
 * player not alive. It also turns off its custom gravity and freezes vertical movement and tilt.
 * For the local player it shows the respawn screen and counts a fall. Finally it moves the player
 * to the nearest respawn point.
 */
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class PlayerFreefallSystem : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private readonly CompositeDisposable _deathAwaiters = new CompositeDisposable();
        private CMatchManager _matchManager;
        private CUIManager _uiManager;
        private float _fallTime = 4f;
        private FallRespawnPoint[] _allRespawnPoints;

        private async void OnEnable()
        {
            _matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();

            Observable.IntervalFrame(2).Subscribe(_ => UpdatePlayers()).AddTo(_lifetimeDisposables);
            _uiManager = await App.Common.ResolveAsync<CUIManager>();
            
            // Respawn points are gathered once per enable, after the UI manager resolves; points
            // created later are not seen.
            _allRespawnPoints = FindObjectsOfType<FallRespawnPoint>();
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
            _deathAwaiters.Clear();
        }

        void UpdatePlayers()
        {
            _matchManager.AllPlayers.ForEach(p =>
            {
                // The deeper threshold is checked first, and a player respawned here skips the
                // underfloor check for this pass.
                if (p.transform.position.y < -25f)
                {
                    RespawnPlayer(p);
                    return;
                }
                
                if (!p.IsUnderfloor.Value && p.transform.position.y < -5f)
                {
                    p.IsUnderfloor.Value = true;
                }
            });
        }

        void RespawnPlayer(PlayerInfoComponent player)
        {
            player.IsFalling.Value = false;
            player.IsUnderfloor.Value = false;
            player.IsAlive.Value = false;
            player.GetComponent<CustomGravityComponent>().enabled = false;
            // Freezing Y position and X/Z rotation holds the respawned player at height 0 and
            // upright while custom gravity is off.
            player.Rigidbody.Value.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            if (player.IsSelf.Value)
            {
                _uiManager.Respawn.Show.Execute(player);
                App.IngameVisibleOnly.Resolve<CMatchManager>().MatchStats.FellHole++;
            }
            // Starts at float.MaxValue so the first respawn point always becomes the current
            // closest.
            var closestTileDistance = float.MaxValue;
            FallRespawnPoint closestPoint = null;
            
            _allRespawnPoints.ForEach(t =>
            {
                // Squared distances compare in the same order as plain distances, so the minimum
                // still picks the nearest point.
                var distance = Utils.PlaneDistSquared(player.transform.position, t.transform.position);
                if (distance < closestTileDistance)
                {
                    closestTileDistance = distance;
                    closestPoint = t;
                }
            });
            
            player.transform.rotation = Quaternion.identity;

            // Puts the player at height 0 over the chosen point, or at (0, 0, 30) when the scene
            // has no respawn points.
            if (closestPoint != null)
                player.transform.position = new Vector3(closestPoint.transform.position.x, 0f, closestPoint.transform.position.z);
            else
                player.transform.position = Vector3.zero + Vector3.forward * 30f;
        }
    }
}
