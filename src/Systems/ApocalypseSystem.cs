/*
 * Drops a pool of falling debris around the local player once the match's remaining ticks fall
 * below the map's apocalypse time. OnEnable resolves the managers, waits for the self player,
 * pre-instantiates pieces and sets up a one-shot trigger that calls StartApocalypse. From then on,
 * a coroutine and a repeating interval move pieces from the free list into the above-floor list.
 * Every four frames, expired pieces lose their collider and move to the below-floor list, and
 * pieces under y -30 are deactivated and put back in the free list. Each instantiated piece sits
 * in exactly one of the three lists, and all subscriptions share one disposable container that is
 * cleared on disable.
 */
using System.Collections;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using SyvaNix.SomethingIO.Serializables;
using SyvaNix.SomethingIO.UI;
using Common;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class ApocalypseSystem : MonoBehaviour
    {
        private CConfig _config;
        private ApocalypseSettings _settings;
        private CMatchManager _match;
        private CPlayerManager _playerManager;
        private CMapManager _mapManager;
        private GameCamera _camera;
        private PlayerInfoComponent _player;

        [SerializeField]
        private int _piecesPreCache;
        private List<AppocalypseFallingPiece> _freePieces;
        private List<AppocalypseFallingPiece> _aboveFloorPieces;
        private List<AppocalypseFallingPiece> _belowFloorPieces;
            
        /// <summary>
        /// Scratch list shared by both check methods. Pieces are collected here first because
        /// changing a List while its ForEach is running throws. It is cleared at the end of each
        /// pass.
        /// </summary>
        private List<AppocalypseFallingPiece> _removeTemp;
        
        private Transform _piecesAnchor;
        private UIGameMain _ui;

        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        /// <summary>
        /// The order of steps matters: _settings must be set before the RemainingTicks filter runs,
        /// and _player before any spawn. _ui is only looked up after a two-frame wait, so
        /// ShowWriting relies on the trigger firing after that.
        /// </summary>
        private async void OnEnable()
        {
            _config = App.Common.Resolve<CConfig>();
            _match = await App.IngameVisibleOnly.ResolveAsync<CMatchManager>();
            _playerManager = App.Common.Resolve<CPlayerManager>();
            // Waits until the reactive self player is non-null, because SpawnPiece reads its size,
            // transform and rigidbody.
            await _playerManager.SelfPlayer.Where(val => val != null).First();
            _player = _playerManager.SelfPlayer.Value;
            var map = App.Common.Resolve<CMapManager>();
            _settings = map.Data.Value.SetupData.ApocalypseSettings;
            
            App.Common.Resolve<CCameraManager>().GameCamera
                .Subscribe(val => _camera = val)
                .AddTo(_lifetimeDisposables);

            // First() makes this a one-shot, so the apocalypse starts on the first tick below
            // _settings.Time and not again during this enable.
            _match.RemainingTicks
                .Where(tick => tick < _settings.Time)
                .First()
                .Subscribe(a => StartApocalypse())
                .AddTo(_lifetimeDisposables);

            var obj = new GameObject();
            obj.name = "Apocalypse";
            _piecesAnchor = obj.transform;

            _aboveFloorPieces = new List<AppocalypseFallingPiece>();
            _belowFloorPieces = new List<AppocalypseFallingPiece>();
            _freePieces = new List<AppocalypseFallingPiece>();
            _removeTemp = new List<AppocalypseFallingPiece>();
            
            _mapManager = App.Common.Resolve<CMapManager>();

            // Fills the free pool up front according to _piecesPreCache, so early spawns can reuse
            // pieces.
            _piecesPreCache.Every(i => InstNewPiece());

            await Observable.First(Observable.IntervalFrame(2));

            _ui = FindObjectOfType<UIGameMain>();
        }

        private void OnDisable()
        {
            // Clearing disposes the camera subscription, the tick trigger, the shake interval and
            // both frame checks. The string form of StopCoroutine matches the string
            // StartCoroutine call in StartApocalypse.
            _lifetimeDisposables.Clear();
            StopCoroutine("CrashCeiling");

            // Only the lists are emptied; the piece GameObjects stay under the anchor.
            _freePieces.Clear();
            _aboveFloorPieces.Clear();
            _belowFloorPieces.Clear();
        }

        private void InstNewPiece()
        {
            // Picks a random prefab from the map's view data and parks it high above the origin
            // under the anchor. It stays inactive until SpawnPiece places it.
            var newObject = Instantiate(
                _mapManager.Data.Value.SetupData.ViewData.ApocalypseFallObjects.RandomElement(),
                new Vector3(0, 1000, 0),
                Quaternion.identity,
                _piecesAnchor);

            newObject.SetActive(false);
            var newComp = newObject.AddComponent<AppocalypseFallingPiece>();
            _freePieces.Add(newComp);
        }

        private void StartApocalypse()
        {
            ShowWriting();
            SendCameraShake();

            StartCoroutine("CrashCeiling");

            ActivateBots();

            App.Common.Resolve<CAudio>().OnApocalypseStarted.Execute();

            // endless shake
            UniRx.Observable.Interval(System.TimeSpan.FromSeconds(_settings.ShakeInterval))
                .Where(a => _match.State.Value >= MatchState.Game)
                .Subscribe(a =>
                {
                    // Runs every ShakeInterval seconds while the match state is at least Game.
                    // Each tick shakes the camera, drops extra pieces within AdditionalSpawnRadius
                    // and plays the tick sound.
                    SendCameraShake();
                    _settings.ShakeAdditionalSpawnCount.Every(_ => SpawnPiece(_settings.AdditionalSpawnRadius));

                    App.Common.Resolve<CAudio>().OnApocalypseTick.Execute();
                })
                .AddTo(_lifetimeDisposables);

            // Retires pieces older than FallenPiecesLifetime; returning pieces to the pool runs on
            // its own four-frame interval.
            UniRx.Observable.IntervalFrame(4)
                .Subscribe(a => CheckAboveFloorPieces())
                .AddTo(_lifetimeDisposables);

            // check pool
            UniRx.Observable.IntervalFrame(4)
                .Subscribe(a => CheckBelowFloorPieces())
                .AddTo(_lifetimeDisposables);
        }

        private void SendCameraShake()
        {
            _camera.DoShake(_settings.ShakeDuration,
                _settings.ShakeForce.ToVector3(), 
                _settings.ShakeVibrato);
        }

        private void ShowWriting()
        {
            _ui.ShowApocalypse();
        }

        private IEnumerator CrashCeiling()
        {
            // Ends once the match state drops below Game; OnDisable also stops it.
            while (_match.State.Value >= MatchState.Game)
            {
                // Spawns one piece per loop, then waits a random time between FallInterval.x and
                // FallInterval.y, e.g. 0.2 to 0.5 seconds.
                SpawnPiece(_settings.FallRadius);
                yield return new WaitForSeconds(
                    Random.Range(_settings.FallInterval.x, _settings.FallInterval.y));
            }
        }

        private void SpawnPiece(float radius)
        {
            // The spread grows with player size: with SizeCoeff 2, PlayerUnitsRadius 1 and radius
            // 5, pieces land within 7 units horizontally of the player.
            var circlePos = Random.insideUnitCircle * (_player.SizeCoeff.Value * _config.Core.PlayerUnitsRadius + radius);
            // The start height is camera y plus 5. Adding velocity divided by 1.25 leads the drop
            // ahead of a moving player, e.g. velocity (10,0,0) shifts the point 8 units along x.
            var actualPos = _player.transform.position +
                            new Vector3(circlePos.x, _camera.transform.position.y + 5, circlePos.y) +
                            _player.Rigidbody.Value.velocity / 1.25f;

            // The pool grows on demand, so a spawn still gets a piece when the free list is empty.
            if (_freePieces.Count < 1)
            {
                InstNewPiece();
            }

            var piece = _freePieces[0];
            _freePieces.RemoveAt(0);

            _aboveFloorPieces.Add(piece);

            piece.gameObject.SetActive(true);
            piece.transform.position = actualPos;
            piece.transform.rotation = Quaternion.Euler(Random.insideUnitSphere * 180f);

            // Turns back on the collider that CheckAboveFloorPieces switched off, and stamps the
            // time used for the lifetime check.
            piece.Collider.enabled = true;
            piece.ActivationTimestamp = Time.timeSinceLevelLoad;

            // Downward impulse of 10 to 50 units, so pieces fall at varied speeds.
            piece.Rigidbody.AddForce(Vector3.down * 10 * Random.Range(1f, 5f), ForceMode.Impulse);
        }

        private void CheckAboveFloorPieces()
        {
            _aboveFloorPieces.ForEach(p =>
            {
                // Pieces older than FallenPiecesLifetime lose their collider and move to the
                // below-floor list, where CheckBelowFloorPieces waits for them to drop.
                if (Time.timeSinceLevelLoad - p.ActivationTimestamp > _settings.FallenPiecesLifetime)
                {
                    _removeTemp.Add(p);
                }
            });

            _removeTemp.ForEach(p =>
            {
                _aboveFloorPieces.Remove(p);
                _belowFloorPieces.Add(p);
                p.Collider.enabled = false;
            });

            _removeTemp.Clear();
        }

        private void CheckBelowFloorPieces()
        {
            _belowFloorPieces.ForEach(p =>
            {
                // Once a piece is below y -30 it is deactivated and returned to the free pool for
                // reuse.
                if (p.transform.position.y < -30)
                {
                    _removeTemp.Add(p);
                }
            });

            _removeTemp.ForEach(p =>
            {
                _belowFloorPieces.Remove(p);
                _freePieces.Add(p);
                p.gameObject.SetActive(false);
            });

            _removeTemp.Clear();
        }

        private void ActivateBots()
        {
            // Picks min(AttractedBotsCount, bot count) distinct bots by drawing indices from a
            // shrinking list. For example, with 5 bots and a count of 2, two different bots are
            // attracted.
            var botIndices = new List<int>();
            _playerManager.AllBots.Count.Every(i => botIndices.Add(i));
            Mathf.Min(_config.Core.Bots.AttractedBotsCount, _playerManager.AllBots.Count).Every(a =>
            {
                var choosedInd = botIndices.RandomElement();
                botIndices.Remove(choosedInd);
                _playerManager.AllBots[choosedInd].SetAttractedByPlayer(true);
            });
        }
    }
}
