/*
 * Sets up players for a match. On enable it resolves the config, object and map services, wires
 * the CPlayerManager contract's commands to handlers, and registers the contract. InitPlayer
 * resets a player's PlayerInfoComponent and fills it either for the local player from user data or
 * for a bot from a BotTypeData, drawing bot names from pools. CreateBots and
 * CreateBotsByDifficulties create and spawn bot objects and feed them to InitPlayer. When a match
 * ends, the known bots are stopped and the name and colour pools are refilled.
 */
using System;
using System.Collections.Generic;
using SyvaNix.SomethingIO.Components;
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class PlayerManager : MonoBehaviour
    {
        private CPlayerManager _contract;
        private CObjectManager _objectManager;
        private CMapManager _mapManager;
        private CConfig _config;
        private List<Color> _availablesColors;
        private List<string> _availableBotFirstNames;
        private List<string> _availableBotSecondNames;
        private CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private readonly ReactiveProperty<PlayerMatchResult> _lastMatchResults = new ReactiveProperty<PlayerMatchResult>();

        private async void OnEnable()
        {
            _contract = this.Get<CPlayerManager>();

            // Each service is awaited before any command is subscribed, so no handler can run
            // while _config, _objectManager or _mapManager is unset.
            _config = await App.Common.ResolveAsync<CConfig>();
            _objectManager = await App.Common.ResolveAsync<CObjectManager>();
            _mapManager = await App.Common.ResolveAsync<CMapManager>();

            // Only the GameObject is passed, so botData is null and InitPlayer takes the
            // local-player path.
            _contract.InitPlayer
                .Subscribe(a => InitPlayer(a))
                .AddTo(_lifetimeDisposables);

            _contract.CreateBotPlayersByType
                .Subscribe(CreateBots)
                .AddTo(_lifetimeDisposables);

            _contract.CreateBotsByDifficulties
                .Subscribe(CreateBotsByDifficulties)
                .AddTo(_lifetimeDisposables);

            _contract.OnMatchEnded
                .Subscribe(a => StopAllBots())
                .AddTo(_lifetimeDisposables);

            // The bots of every match use the pools up, so they are filled again when it ends.
            FillPools();
            _contract.OnMatchEnded
                .Subscribe(a => FillPools())
                .AddTo(_lifetimeDisposables);

            // Outside code sees a read-only view, and SetLastMatchResult is its only writer here.
            _contract.LastMatchResults = _lastMatchResults.ToReadOnlyReactiveProperty();
            _contract.SetLastMatchResult
                .Subscribe(res => _lastMatchResults.Value = res)
                .AddTo(_lifetimeDisposables);

            // Registration comes after every subscription, and its disposable joins
            // _lifetimeDisposables so that OnDisable undoes it too.
            App.Common.Register(_contract)
                .AddTo(_lifetimeDisposables);
        }

        private void OnDisable()
        {
            _availablesColors.Clear();
            _availableBotFirstNames.Clear();
            _availableBotSecondNames.Clear();
            // Clear disposes every subscription and the registration but leaves the container
            // usable for the next OnEnable.
            _lifetimeDisposables.Clear();
        }

        private void FillPools()
        {
            // Copies are taken because the pools are consumed by GetRandomAndRemove; they are
            // rebuilt when the component is enabled and after every match.
            _availablesColors = new List<Color>(_config.View.OutlineColors);
            Debug.Log("this._availableBotFirstNames = new List<string>(this._config.View.BotNames.First)");
            // The first name halves come from this inline list rather than the config, while the
            // second halves still come from _config.View.BotNames.Second.
            _availableBotFirstNames = new List<string>(new System.String[]
            {
                "随梦而飞","袂客天涯","转战千里","雪朔风凛","轩辕魔帝","屌丝炸天","乱世巨星","离群 的狼","点一根烟","爱能施舍",
                "一丝温柔","不再重提","猎杀温柔","亡命绝情","万魂之 主","人中吕布","微光迷失","君笙拂兮","倾城如梦","后会无期",
                "云天之巅","孤傲一世","含笑拥刀","缘尽山河"
            });
            _availableBotSecondNames = new List<string>(_config.View.BotNames.Second);
        }

        private void InitPlayer(GameObject player, BotTypeData botData = null)
        {
            // Logs every entry still left in both name pools each time a player is set up.
            foreach (string botName in _availableBotFirstNames)
            {
                Debug.Log("dbg20----------------------0:"+botName);
            }
            
            foreach (string botName in _availableBotSecondNames)
            {
                Debug.Log("dbg20----------------------1:"+botName);
            }
            
            var playerInfo = player.GetComponent<PlayerInfoComponent>();
            // This reads Levels at whatever Level holds before it is reset to 0 below.
            playerInfo.SizeCoeff.Value = this._config.Core.PlayersConfig.Levels[playerInfo.Level.Value].SizeCoeff;
            playerInfo.IsPoisoned.Value = false;
            playerInfo.PoisonedTimestamp.Value = float.MinValue;
            // A fresh id is issued on every call.
            playerInfo.Id = IdManager.CreateId();
            playerInfo.Level.Value = 0;
            playerInfo.FoodEaten.Value = 0;
            
            var rBody = player.GetComponent<Rigidbody>();
            playerInfo.Rigidbody.Value = rBody;

            // All three start as null until one of the branches assigns them.
            string playerName = default, crestId = default, skinId = default;
            // A null botData marks the local player, who also becomes the contract's SelfPlayer.
            if (botData == null)
            {
                playerName = App.Common.Resolve<CUserDataManager>().PlayerName.Value;
                crestId = App.Common.Resolve<CUserDataManager>().CrestID.Value;
                skinId = App.Common.Resolve<CUserDataManager>().SkinID.Value;

                playerInfo.IsSelf.Value = true;
                
                _contract.SelfPlayer.Value = playerInfo;
                
                var movement = player.GetComponent<PlayerMoveComponent>();
                // Level was just reset to 0, so the level-0 coefficients apply: a base speed of 5
                // with a coefficient of 1.2 gives 6.
                movement.SetMoveSpeed(this._config.Core.PlayersConfig.BaseMoveSpeed * this._config.Core.PlayersConfig.Levels[playerInfo.Level.Value].MoveSpeedCoeff);
                movement.SetSpeedMultiplier(1);
                movement.SetRotationSpeed(this._config.Core.PlayersConfig.BaseRotationSpeed * this._config.Core.PlayersConfig.Levels[playerInfo.Level.Value].RotationSpeedCoeff);
                // The local player's body is interpolated and uses PlayerDrag, while bots get no
                // interpolation and BotDrag.
                rBody.interpolation = RigidbodyInterpolation.Interpolate;
                rBody.drag = this._config.Core.PlayersConfig.PlayerDrag;
                playerInfo.Move.Value = movement;
            }
            else
            {
                playerInfo.IsSelf.Value = false;
                
                // Both halves are drawn and removed, so no two bots in one match share a name
                // part, and the pools shrink with each bot until the match ends.
                playerName = _availableBotFirstNames.GetRandomAndRemove() + _availableBotSecondNames.GetRandomAndRemove();
                
                //判断长度
                if (playerName.Length > 12)
                {
                    // Longer names keep their first 12 characters, so halves of 4 and 10
                    // characters give 14, which is cut to 12.
                    playerName = playerName.Substring(0, 12);
                }

                // A bot's crest and skin are random picks from the items data, independent of the
                // user's own choices.
                crestId = App.Common.Resolve<CMain>().ItemsData.Value.GetRandomCrestId();
                skinId = App.Common.Resolve<CMain>().ItemsData.Value.GetRandomSkinId();

                var ai = player.GetComponent<BotAiComponent>();
                ai.SetTypeData(botData);
                ai.SetSpeedMultiplier(1);
                // Bots start from BaseBotMoveSpeed but share the level-0 coefficients and the
                // player rotation base.
                ai.SetMoveSpeed(this._config.Core.PlayersConfig.BaseBotMoveSpeed * this._config.Core.PlayersConfig.Levels[playerInfo.Level.Value].MoveSpeedCoeff);
                ai.SetRotationSpeed(this._config.Core.PlayersConfig.BaseRotationSpeed * this._config.Core.PlayersConfig.Levels[playerInfo.Level.Value].RotationSpeedCoeff);
                rBody.interpolation = RigidbodyInterpolation.None;
                rBody.drag = this._config.Core.PlayersConfig.BotDrag;
                playerInfo.Move.Value = ai;
                playerInfo.BotAI.Value = ai;
                // Being added to AllBots is what lets StopAllBots reach this bot when the match
                // ends.
                _contract.AllBots.Add(ai);
            }

            // Only the name and crest are stored directly; the skin id is turned into a skin type
            // further down.
            playerInfo.Name.Value = playerName;
            playerInfo.CrestId.Value = crestId;
            
            rBody.mass = this._config.Core.PlayersConfig.BaseMass;
            
            var playerView = player.GetComponent<PlayerViewComponent>();
            playerInfo.View.Value = playerView;

            var infoDisplay = player.GetComponent<PlayerInfoDisplayComponent>();
            playerInfo.InfoDisplay.Value = infoDisplay;

            var animations = player.GetComponent<PlayerAnimationComponent>();
            playerInfo.Animations.Value = animations;

            var collisions = player.GetComponent<PlayerCollisionsComponent>();
            playerInfo.Collisions.Value = collisions;

            playerInfo.SkinType.Value = App.Common.Resolve<CMain>().ItemsData.Value.GetSkinTypeById(skinId);

            // These runtime values are reset for both kinds of player, once the component
            // references are in place.
            playerInfo.SpeedMultiplier.Value = 1;
            playerInfo.IsFalling.Value = false;
            playerInfo.IsUnderfloor.Value = false;
        }

        private void CreateBots(BotTypeData data)
        {
            // Each bot is built by the object manager and placed through the map manager's
            // SpawnPlayer command before InitPlayer fills it from data.
            data.BotsCount.Every(a =>
            {
                var bot = _objectManager.CreateBotPlayer();
                _mapManager.SpawnPlayer.Execute(bot);
                InitPlayer(bot, data);
            });
        }

        private void CreateBotsByDifficulties(BotDifficulty[] scheme)
        {
            // The type lists are fetched once per call and reused for every entry of scheme.
            var easyBots = BotsHelper.GetTypesByDifficulty(BotDifficulty.Easy);
            var medBots = BotsHelper.GetTypesByDifficulty(BotDifficulty.Medium);
            var hardBots = BotsHelper.GetTypesByDifficulty(BotDifficulty.Hard);

            scheme.ForEach((dif) =>
            {
                // Any value other than Easy or Medium falls through to the hard list, so a scheme
                // of Easy, Hard, Hard spawns one bot from the easy types and two from the hard
                // ones.
                var source = dif == BotDifficulty.Easy ? easyBots : dif == BotDifficulty.Medium ? medBots : hardBots;
                
                var bot = _objectManager.CreateBotPlayer();
                _mapManager.SpawnPlayer.Execute(bot);
                var data = source.RandomElement();
                
                // This log only appears when the config flag is set, and it names the chosen type.
                if (_config.Core.Bots.LogDifficultyLevels)
                    Debug.LogError("Spawned bot of " + data.NameAdditionTmp);
                InitPlayer(bot, data);
            });
        }

        private void StopAllBots()
        {
            _contract.AllBots.ForEach(b => b.Stop());
        }

        private Color GetRandomOrDefaultColor()
        {
            // Colours are drawn without replacement until the pool runs out, and after that every
            // call returns OutlineDefaultColor.
            if (_availablesColors.Count > 0)
                return _availablesColors.GetRandomAndRemove();
            return _config.View.OutlineDefaultColor;
        }
    }
}
