/*
 * Declares the input contract: a root with a dash-button command and two nested contracts, one
 * exposing a movement angle and one the last joystick direction, both reached through properties
 * that Initialize fills.
 */
using Common;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Managers
{
    public class CInputManager : Contract<CInputManager>
    {
        public CTouch Touch { get; private set; }
        public CJoystick Joystick { get; private set; }
        
        [Output]
        public readonly ReactiveCommand OnDashButtonPressed = new ReactiveCommand();

        /// <summary>
        /// Touch and Joystick stay null until this runs, because GetSub is their only assignment.
        /// </summary>
        protected override void Initialize()
        {
            Touch = GetSub<CTouch>();
            Joystick = GetSub<CJoystick>();
        }

        public class CTouch : Contract<CTouch>
        {
            [Output]
            public readonly FloatReactiveProperty MoveAngle = new FloatReactiveProperty();
        }

        public class CJoystick : Contract<CJoystick>
        {
            [Output]
            public readonly ReactiveProperty<Vector2> LastDirection = new ReactiveProperty<Vector2>();
        }
    }
}
