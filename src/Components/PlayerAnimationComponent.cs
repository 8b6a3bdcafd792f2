/*
 * Forwards player movement, speed and attack events to the body animator and an optional eyes
 * animator, and plays a rare idle at random intervals while the player stands still.
 * OnSkinStageChanged supplies both animators and has to come before any other call; OnStartStay
 * arms the rare-idle timer and OnStartWalk cancels it.
 */
using System;
using UnityEngine;
using UniRx;

namespace SyvaNix.SomethingIO.Components
{
    public class PlayerAnimationComponent : MonoBehaviour
    {
        private Animator _animator;

        private float _walkSpeedMultiplier;

        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        private float _timeToStartPlayingRareIdle;
        private IDisposable _rareIdleAwaiter;
        private Animator _eyesAnimator;

        private void OnDisable()
        {
            _lifetimeDisposables.Clear();
            _rareIdleAwaiter?.Dispose();
        }

        public void OnSkinStageChanged(SkinStage stage)
        {
            _animator = stage.MainAnimator;
            _eyesAnimator = stage.EyesAnimator == null ? null : stage.EyesAnimator;
        }

        public void OnStartWalk()
        {
            _rareIdleAwaiter?.Dispose();
            _animator.SetBool("IsMoving", true);
            _eyesAnimator?.SetBool("IsMoving", true);
        }

        public void OnStartStay()
        {
            _animator.SetBool("IsMoving", false);
            _eyesAnimator?.SetBool("IsMoving", false);

            InitRareIdleAwaiter();
        }

        public void OnSetSpeedMultiplier(float val)
        {
            _walkSpeedMultiplier = val;
            _animator.SetFloat("WalkSpeedMultiplier", val);
            _eyesAnimator?.SetFloat("WalkSpeedMultiplier", val);
        }

        private void PlayRareIdle()
        {
            _animator.Play("Idle Rare");
            _eyesAnimator?.Play("Idle Rare");

            // Re-arms only while still standing, so the rare idle repeats until walking starts.
            if (!_animator.GetBool("IsMoving"))
            {
                InitRareIdleAwaiter(); 
            }
        }

        private void InitRareIdleAwaiter()
        {
            // Integer Range excludes its upper bound, so the wait is a whole number of seconds
            // from 3 to 19.
            _timeToStartPlayingRareIdle = UnityEngine.Random.Range(3, 20);
            _rareIdleAwaiter = Observable.Interval(TimeSpan.FromSeconds(_timeToStartPlayingRareIdle)).First().Subscribe(a =>
            {
                PlayRareIdle();

            }).AddTo(_lifetimeDisposables);
        }

        public void PlayAttackAnimation()
        {
            // Does not restart Eat while layer 0 is already playing it.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Eat"))
                return; 

            _animator.Play("Eat");
            _eyesAnimator?.Play("Eat");
        }
    }

}
