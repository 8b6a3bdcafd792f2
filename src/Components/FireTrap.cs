/*
 * Alternates a fire particle effect on and off in a coroutine, holding each phase for the next
 * duration in _alternationFigure, and exposes whether it is firing along with its radius and
 * burning factor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components {
  public class FireTrap : MonoBehaviour {
    public bool IsFiring => _isFiring;
    public float BurningFactor => _burningFactor;
    public float CoverageRadius => _coverageRadius;

    [Header("Effect")]
    [SerializeField]
    private float _coverageRadius;

    [SerializeField]
    private float _burningFactor;

    [Header("View")]
    [SerializeField]
    private ParticleSystem _fireView;

    [Header("Alternation Setup")]
    [SerializeField]
    private bool _startWithIdle;

    [SerializeField]
    private List<float> _alternationFigure;

    [Header("Stats")]
    [ShowOnly]
    [SerializeField]
    private int _currentStageIndex;

    [ShowOnly]
    [SerializeField]
    private bool _isFiring;

    private Coroutine _alternationRoutine;

    private void OnEnable() {
      _isFiring = !_startWithIdle;

      _currentStageIndex = 0;

      _alternationRoutine = StartCoroutine(AlternationRoutine());
    }

    private void OnDisable() {
      // Stopping the routine first keeps it from turning the fire back on after it is switched
      // off.
      StopCoroutine(_alternationRoutine);
      SetFiring(false);
    }

    /// <summary>
    /// Needs at least one entry in _alternationFigure. E.g. [2, 3] starting with fire gives fire 2
    /// s, idle 3 s, fire 2 s; with an odd count like [2, 3, 1] the durations shift between the fire
    /// and idle phases on each cycle.
    /// </summary>
    private IEnumerator AlternationRoutine() {
      while (enabled) {
        SetFiring(_isFiring);

        yield return new WaitForSeconds(_alternationFigure[_currentStageIndex]);

        _isFiring = !_isFiring;

        _currentStageIndex =
            _currentStageIndex == _alternationFigure.Count - 1 ? 0 : _currentStageIndex + 1;
      }
    }

    private void SetFiring(bool val) {
      if (val) {
        _fireView.Play();
        _isFiring = true;
      } else {
        _fireView.Stop();
        _isFiring = false;
      }
    }
  }
}
