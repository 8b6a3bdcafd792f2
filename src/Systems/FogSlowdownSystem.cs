/*
 * Every third Update frame, checks each player against the fog traps and switches a fog-slowed
 * state on or off. Entering the state multiplies the player's SpeedMultiplier by the configured
 * coefficient, and leaving it divides by the same value. IsSlowedByFog is the shared flag that
 * keeps these two steps paired, so a player is never scaled twice for one stay in fog.
 */
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Components;
using SyvaNix.SomethingIO.Managers;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Systems
{
    public class FogSlowdownSystem : MonoBehaviour
    {
        [ShowOnly, SerializeField] private int _maxAffectingLevel = 0;
        [ShowOnly, SerializeField] private float _speedCoeff;
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        private CMatchManager           _matchManager;
        private CConfig                 _config;
        private List<FogTrap>           _fogTraps;
        
        private void OnEnable()
        {
            _matchManager = App.IngameVisibleOnly.Resolve<CMatchManager>();
            _config = App.Common.Resolve<CConfig>();

            _maxAffectingLevel = _config.Core.Fog.MaxAffectingLevel;
            _speedCoeff = _config.Core.Fog.SpeedCoeff;
            
            Observable.IntervalFrame(3, FrameCountType.Update)
                      .Subscribe(a => UpdatePlayers())
                      .AddTo(_lifetimeDisposables);

            // The trap list is built once, when the component is enabled, so only traps present at
            // that moment are checked.
            _fogTraps = FindObjectsOfType<FogTrap>().ToList();
        }

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
        }

        private void UpdatePlayers()
        {
            _matchManager.AllPlayers.ForEach(player => {
                // && binds tighter than ||, so dead players are skipped, and so are players above
                // the max level who are not slowed; a slowed player who has levelled past the max
                // still goes through, fails the level test below, and reaches SetRegular, which
                // removes the slowdown.
                if (!player.IsAlive.Value || player.Level.Value > _maxAffectingLevel && !player.IsSlowedByFog.Value) return;
            
                foreach (var trap in _fogTraps)
                {
                    var sqrDist = Utils.PlaneDistSquared(trap.transform.position, player.transform.position);
                    // Reach is a tenth of the player's scaled base size plus the trap radius, for
                    // example BaseSize 10 and SizeCoeff 2 with radius 3 gives 2 + 3 = 5, compared
                    // as 25 against the squared plane distance.
                    var affectRange = _config.Core.PlayersConfig.BaseSize * player.SizeCoeff.Value * .1f + trap.CoverageRadius;

                    if (affectRange * affectRange >= sqrDist && player.Level.Value <= _maxAffectingLevel)
                    {
                        SetSlowedDown(player);
                        return;
                    }
                }
                
                SetRegular(player);
            });
        }

        private void SetSlowedDown(PlayerInfoComponent player)
        {
            if (!player.IsSlowedByFog.Value)
            {
                player.IsSlowedByFog.Value = true;
                player.SpeedMultiplier.Value *= _speedCoeff;
                // Audio and the HitFreeze stat are only for the local player.
                if (player.IsSelf.Value)
                {
                    App.Common.Resolve<CAudio>().OnFrize.Execute();
                    App.IngameVisibleOnly.Resolve<CMatchManager>().MatchStats.HitFreeze += 1;
                }
            }
        }

        private void SetRegular(PlayerInfoComponent player)
        {
            if (player.IsSlowedByFog.Value)
            {
                player.IsSlowedByFog.Value = false;
                // Dividing by the same coefficient undoes the multiplication made on entry.
                player.SpeedMultiplier.Value /= _speedCoeff;
            }
        }
    }
}
