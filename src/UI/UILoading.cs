/*
 * Animates a localized loading label by adding zero to three dots in a loop while the object is
 * enabled. The text is fetched in Awake and fetched again each time the screen begins showing. The
 * coroutine reads the field on every step, so a refreshed translation shows at the next step.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UniRx;
using System.Threading.Tasks;

namespace SyvaNix.SomethingIO.UI
{
    public class UILoading : UIBase
    {
        [SerializeField] private Text _loadingText;

        private string _loading;

        private IDisposable _dotProcess;
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();
        
        protected override void Awake()
        {
            Debug.Log("zys---------------------------------100000020:"+this.name);
            base.Awake();
            // Fetched here so the animation has text before any show.
            _loading = LocalizationManager.GetTranslation("Лист1/STR_LOADING");
            Debug.Log("zys---------------------------------100000021");
        }

        private void OnEnable()
        {
            Debug.Log("zys---------------------------------100000022");
            // The coroutine runs until OnDisable disposes it, and each re-enable starts a new one.
            _dotProcess = Observable.FromCoroutine(DotProcess).Subscribe();
            Debug.Log("zys---------------------------------100000023");
            // Logs how many components are on this object and the type of each.
            Component[] components = GetComponents(typeof(Component));
            Debug.Log("zys---------------------------------100000023Length:" + components.Length);
            foreach (var item in components)
            {
                Debug.Log("zys---------------------------------100000023:" + item.GetType());
            }
        }

        protected override Task OnShowBegin()
        {
            Debug.Log("zys---------------------------------100000024");
            _loading = LocalizationManager.GetTranslation("Лист1/STR_LOADING");
            Debug.Log("zys---------------------------------100000025");
            return Task.CompletedTask;
        }


        private void OnDisable()
        {
            _dotProcess.Dispose();
            _lifetimeDisposables.Clear();
        }

        /// <summary>
        /// Each state lasts 0.2 s, so a full cycle of four states takes 0.8 s.
        /// </summary>
        private IEnumerator DotProcess()
        {
            while (true)
            {
                _loadingText.text = _loading;
                yield return new WaitForSeconds(0.2f);
                _loadingText.text = _loading + ".";
                yield return new WaitForSeconds(0.2f);
                _loadingText.text = _loading + "..";
                yield return new WaitForSeconds(0.2f);
                _loadingText.text = _loading + "...";
                yield return new WaitForSeconds(0.2f);
            }
        }
    }
}
