/*
 * Schedules a local Android reminder 24 hours ahead each time its contract's command fires.
 * OnEnable registers the notification channel, subscribes to the command and registers the
 * contract with App.Common, and OnDisable disposes those. Each scheduling cancels the notification
 * whose id was saved last time, then sends a new one and saves its id, so each request replaces
 * the previous one.
 */
using System;
using UniRx;
using UnityEngine;
using Unity.Notifications.Android;
using SyvaNix.SomethingIO.Systems;
using I2.Loc;
using Common;

namespace SyvaNix.SomethingIO.Managers
{
    public class CNotificationManager : Common.Contract<CNotificationManager>
    {
        [Input] public readonly ReactiveCommand ScheduleNew24hNotification = new ReactiveCommand();
    }

    public class NotificationManager : MonoBehaviour
    {
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private CNotificationManager          _contract;

        private void OnEnable ()
        {
            // The channel id must match the channel id passed to SendNotification below.
            var channel = new AndroidNotificationChannel()
            {
                Id = "1",
                Name = "Burger news",
                Importance = Importance.High,
                Description = "Burger.io notifications",
            };
            AndroidNotificationCenter.RegisterNotificationChannel(channel);

            _contract = this.Get<CNotificationManager>();

            _contract.ScheduleNew24hNotification.Subscribe(a => {
                Schedule24hNotification();
            }).AddTo(_lifetimeDisposables);

            App.Common.Register(_contract).AddTo(_lifetimeDisposables);
        }

        private void OnDisable ()
        {
            // Clear disposes the subscription and the registration but keeps the
            // CompositeDisposable usable, so re-enabling adds fresh ones.
            _lifetimeDisposables.Clear();
        }

        private void Schedule24hNotification()
        {
            ScheduleAndroidNotification();
        }

        private void ScheduleAndroidNotification()
        {
            AndroidNotificationCenter.CancelNotification(SaveSystem.Load24NotificationAndroidId());

            SaveSystem.Save24hNotificationAndroidId(
                AndroidNotificationCenter.SendNotification(new AndroidNotification
                {
                    Title = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_PUSH_24_HOURS"),
                    Text = I2.Loc.LocalizationManager.GetTranslation("Лист1/STR_PUSH_24_HOURS_1"),
                    FireTime = DateTime.Now.AddHours(24),
                    LargeIcon = "large_1"
                }, "1")
            );
        }
    }
}
