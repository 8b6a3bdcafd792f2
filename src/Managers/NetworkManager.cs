/*
 * Checks whether the internet can be reached by requesting a fixed URL over and over within a time
 * budget, and publishes the outcome through a read-only status on the contract. Each
 * UpdateConnectionStatus call cancels any check in progress, sets the status to None and starts a
 * new check. The check runs until one request succeeds or the time is used up, and then sets
 * Connected or NotReachable.
 */
using System;
using System.Collections;
using Common;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace SyvaNix.SomethingIO.Managers
{
public class CNetworkManager : Contract<CNetworkManager>
{
    [Output]
    public ReadOnlyReactiveProperty<NetworkManager.InternetStatus> InternetStatus;

    [Input]
    public readonly ReactiveCommand<float> UpdateConnectionStatus = new ReactiveCommand<float>();
}

public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// None means no result yet; every new check resets the status to None.
    /// </summary>
    private readonly ReactiveProperty<InternetStatus> _state 
        = new ReactiveProperty<InternetStatus>(InternetStatus.None);
	private readonly CompositeDisposable _lifeTimeDisposables = new CompositeDisposable();
    private Coroutine _waiterForInternet;
    private CNetworkManager _contract;
    private ConnectionAttemptState _lastAttemptState = ConnectionAttemptState.None;
    private Coroutine _connectionRequestRoutine;
    private WWW _www;

    private void OnEnable()
    {
        _contract = this.Get<CNetworkManager>();

        _contract.UpdateConnectionStatus.Subscribe(OnCheckInternetConnection).AddTo(_lifeTimeDisposables);
        _contract.InternetStatus = new ReadOnlyReactiveProperty<InternetStatus>(_state);
        App.Common.Register(_contract);
	}

    private void OnDisable()
    {
        if(_waiterForInternet != null)
            StopCoroutine(_waiterForInternet);
        _lifeTimeDisposables.Clear();
    }

    /// <summary>
    /// The timer is in seconds of summed frame time, not wall-clock time.
    /// </summary>
    private void OnCheckInternetConnection(float timer)
    {
        _state.Value = InternetStatus.None;
        if(_waiterForInternet != null)
            StopCoroutine(_waiterForInternet);
        if (_connectionRequestRoutine != null)
            StopCoroutine(_connectionRequestRoutine);
        _www?.Dispose();
        _waiterForInternet = StartCoroutine(CheckConnection(timer));
    }

    private IEnumerator CheckConnection(float timer)
    {
        var timePassed = 0.0f;
        _lastAttemptState = ConnectionAttemptState.None;
        // Runs once per frame. While a request is in flight the state is Wait, so no new one
        // starts. After an error, a new request starts the next frame.
        while(timePassed < timer && _lastAttemptState != ConnectionAttemptState.Success)
        {
            if (_lastAttemptState == ConnectionAttemptState.None || _lastAttemptState == ConnectionAttemptState.Error)
            {
                _connectionRequestRoutine = StartCoroutine("ConnectionRequest");
            }

            // Frame time is added up, so a timer of 5 at 60 fps lasts about 300 frames.
            timePassed += Time.deltaTime;
            yield return null;
        }

        // A request still waiting when time runs out counts as NotReachable; it is then stopped
        // and its WWW disposed.
        if (_lastAttemptState == ConnectionAttemptState.Success)
        {
            _state.Value = InternetStatus.Connected;
        }
        else
        {
            _state.Value = InternetStatus.NotReachable;
        }
        if (_connectionRequestRoutine != null)
            StopCoroutine(_connectionRequestRoutine);
        _www?.Dispose();
    }

    private IEnumerator ConnectionRequest()
    {
        _lastAttemptState = ConnectionAttemptState.Wait;
        _www = new WWW("http://google.com");
        // Yielding the WWW suspends the coroutine until the request finishes, whether it succeeds
        // or fails.
        yield return _www;

        if (_www.error != null)
        {
            _lastAttemptState = ConnectionAttemptState.Error;
        }
        else
        {
            _lastAttemptState = ConnectionAttemptState.Success;
        }
        _www?.Dispose();
    }

    public enum InternetStatus
    {
        None,
        Connected,
        NotReachable
    }
    private enum ConnectionAttemptState
    {
        None,
        Wait,
        Success,
        Error
    }
}
}
