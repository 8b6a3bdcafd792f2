/*
 * Holds the per-food values other components read: conveyor state, level, points, flags and the
 * view. It also ties physics to IsVisible. Each value turns the Colliders on or off and, unless
 * the body started kinematic, switches gravity and kinematic mode too.
 */
using System;
using Common;
using MoreMountains.NiceVibrations;
using UniRx;
using UnityEngine;
using UnityEngine.AI;

namespace SyvaNix.SomethingIO.Components
{
    public class FoodInfoComponent : MonoBehaviour
    {
        public BoolReactiveProperty IsAlive = new BoolReactiveProperty(true);
        public FoodConveyorInfo ConveyorInfo = new FoodConveyorInfo();
        public BoolReactiveProperty IsVisible = new BoolReactiveProperty();
        
        public int Level;
        public bool IsConveyable;
        public bool IsPoisoned;
        public bool IsSpeedBoost;
        public bool IsMoving;
        public bool IsHuman;
        public bool IsNonMagnetic;
        public int Points;
        public HapticTypes VibrationType;
        public Rigidbody Rigidbody;

        public bool HasKinameticRB => this._hasKinamaticRB;
        public bool HasKinamaticRb => this._hasKinamaticRB;
        public bool DoesMakeSound;

        public FoodViewComponent View;
        
        public Collider[] Colliders;
        public NavMeshObstacle[] NavMeshObstacles;

        private bool _hasKinamaticRB;
        private IDisposable _physicsStateDisposable;
        #region unity
        
        private void OnEnable()
        {
            // Falls back to the rigidbody on this object when none was assigned.
            if (Rigidbody == null)
            {
                Rigidbody = GetComponent<Rigidbody>();
            }

            Colliders.ForEach(c => { });
            NavMeshObstacles.ForEach(o => { });
            
            if (Rigidbody != null && _physicsStateDisposable == null)
            {
                // Bodies that start kinematic are never switched; only their colliders follow
                // visibility. Read on the first enable only, since DisablePhysics makes the body
                // kinematic later.
                _hasKinamaticRB = Rigidbody.isKinematic;
            }

            // Replaces any assigned View on every enable with the component on this object.
            View = GetComponent<FoodViewComponent>();

            // The current value is pushed on subscribe, so with the default false, physics starts
            // disabled until IsVisible turns true.
            _physicsStateDisposable = IsVisible
                .Subscribe(val =>
                {
                    if (val)
                    {
                        EnablePhysics();
                    }
                    else
                    {
                        DisablePhysics();
                    }
                });
        }

        private void OnDisable()
        {
            _physicsStateDisposable?.Dispose();
        }
        
        private void Start()
        {
            // ForceRegister expects ConveyorInfo.Conveyor to be set already; the food joins that
            // conveyor without entering its trigger.
            if (ConveyorInfo.ForceRegister)
            {
                ConveyorInfo.Conveyor.RegisterFoodExternally(this);                
            }
        }

        #endregion
        

        /// <summary>
        /// Colliders are always switched first. The body is left as it is when it started kinematic
        /// or is missing, and DisablePhysics mirrors this.
        /// </summary>
        public void EnablePhysics()
        {
            Colliders.ForEach(c => c.enabled = true);
            if (_hasKinamaticRB) return;
            if (Rigidbody == null) return;
            Rigidbody.useGravity = true;
            Rigidbody.isKinematic = false;
        }

        public void DisablePhysics()
        {
            Colliders.ForEach(c => c.enabled = false);
            if (_hasKinamaticRB) return;
            if (Rigidbody == null) return;
            Rigidbody.useGravity = false;
            Rigidbody.isKinematic = true;
        }
    }
}
