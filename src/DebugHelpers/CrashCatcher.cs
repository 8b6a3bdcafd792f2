/*
 * Shows a signal image once Unity logs an exception; enabling hides the image and subscribes to
 * the global log event, and disabling unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SyvaNix.SomethingIO.DebugHelpers
{
    public class CrashCatcher : MonoBehaviour
    {
        [SerializeField]
        private Image _signalImage;

        private void OnEnable()
        {
            _signalImage.gameObject.SetActive(false);
            Application.logMessageReceived += HandleLog;
        }

        private void OnDisable()
        {
            // Without this, the static event keeps calling a disabled component.
            Application.logMessageReceived -= HandleLog;
        }

        void HandleLog(string condition, string trace, LogType type)
        {
            if (type == LogType.Exception)
            {
                _signalImage.gameObject.SetActive(true);
            }
        }
    }
}
