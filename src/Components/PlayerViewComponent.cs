/*
 * Drives the visuals of one player: body size, skin stage, alive or dead look, particle effects,
 * and timed shader changes on the skin's renderers. A caller hands over the skin with SetSkin,
 * then SetLevel resizes the body and, when the level is a stage switch, swaps the stage and
 * refreshes the renderer list that every later look change works on. SetAlive and SetDead change
 * materials for the player's own view and toggle renderer visibility for others, as chosen by
 * InitAsSelf or InitAsOther. The fire and fog effects share the `_InLine` tweens on those
 * renderers, so each first completes and kills all such running tweens.
 */
using System.Collections.Generic;
using System.Linq;
using SyvaNix.SomethingIO.Managers;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace SyvaNix.SomethingIO.Components
{
    public class PlayerViewComponent : MonoBehaviour
    {
        /// <summary>
        /// Reparented under the skin in SetSkin, so anything placed on this anchor follows the
        /// skin's transform.
        /// </summary>
        [SerializeField] private Transform _effectsAnchor;
        
        [SerializeField] private ParticleSystem _poisonedTrailEffect;
        [SerializeField] private ParticleSystem _boostedTrailEffect;
        [SerializeField] private ParticleSystem _boostedBodyEffect;
        [SerializeField] private ParticleSystem _lvlupEffect;
        [SerializeField] private ParticleSystem _onFireEffect;
        [SerializeField] private ParticleSystem _bubblesEffect;

        [SerializeField] private TrailRenderer _boostedTrailRenderer;
        
        [SerializeField] private Texture _burntBurgerTexture;
        [SerializeField] private Texture _frozenBurgerTexture;

        /// <summary>
        /// Cleared in OnDisable; the shown code adds nothing to it.
        /// </summary>
        private readonly CompositeDisposable _skinBindings = new CompositeDisposable();
        private readonly CompositeDisposable _lifetimeDisposables = new CompositeDisposable();

        /// <summary>
        /// Null until a SetLevel call reaches a stage change; SetAlive, SetDead and the fire and
        /// fog effects all read it.
        /// </summary>
        public List<Renderer> Renderers
        {
            get { return _renderers; }
        }

        private List<Renderer> _renderers;
        
        private SkinData _skinData;

        private SkinComponent _skin;
        private IMoveComponent _move;
        
        private CConfig _config;
        
        private Material _deadMaterial;
        private Material _aliveMaterial;
        
        private Tweener _scaleTweener;

        /// <summary>
        /// Unscaled sizes from OnEnable; SetViewSize multiplies these rather than the current
        /// scale, so repeated resizes do not compound.
        /// </summary>
        private Vector3 _fireEffectBaseScale;
        private Vector3 _bubblesEffectBaseScale;

        private bool _isSelf;

        private int _level;

        private bool _isAlive;

        /// <summary>
        /// Stored so KillLineEffectsTweens can finish them before a new fire or fog transition
        /// starts on the same material values.
        /// </summary>
        private Tweener _fireInTween;
        private Tweener _fireOutTween;

        private Tweener _freezeInTween1;
        private Tweener _freezeInTween2;
        private Tweener _freezeOutTween1;
        private Tweener _freezeOutTween2;

        private void OnEnable()
        {
            _config = App.Common.Resolve<CConfig>();
            // The root takes the configured base size; SetViewSize then scales the skin child
            // relative to it.
            transform.localScale = _config.Core.PlayersConfig.BaseSize * Vector3.one;
            
            _boostedBodyEffect.Stop(true);
            _lvlupEffect.Stop(true);
            _onFireEffect.Stop(true);
            
            // Read here, before any SetViewSize call has scaled the effects.
            _fireEffectBaseScale = _onFireEffect.transform.localScale;
            _bubblesEffectBaseScale = _bubblesEffect.transform.localScale;
            
            _bubblesEffect.Stop(true);
        }

        private void OnDisable()
        {
            _skinBindings.Clear();
            _lifetimeDisposables.Clear();
            // The effects go back to their base scales, which OnEnable captures again.
            _onFireEffect.transform.localScale = _fireEffectBaseScale;
            _bubblesEffect.transform.localScale = _bubblesEffectBaseScale;
            
            // The skin given in SetSkin is destroyed with the view, so it belongs to this
            // component from then on.
            Destroy(_skin);
        }

        public SkinData SkinData
        {
            get { return _skinData; }
        }

        public void InitAsSelf()
        {
            _isSelf = true;
        }

        public void InitAsOther()
        {
            _isSelf = false;
        }
        
        /// <summary>
        /// Must run before SetLevel, since resizing and stage changes act on the skin's transform.
        /// </summary>
        public void SetSkin(SkinData skinData, SkinComponent skin)
        {
            _skinData   = skinData;
            _skin       = skin;
            
            // Passing false keeps the skin's local position, rotation and scale, so it sits
            // relative to this object.
            _skin.transform.SetParent(transform, false);
            // With the default overload the anchor keeps its world position while moving under the
            // skin.
            _effectsAnchor.SetParent(_skin.transform);
        }

        /// <summary>
        /// The level-up effect plays only when the level rises, and the size is applied even when
        /// no stage changes. Stage 0 is used for level 0; otherwise the stage is one past the
        /// level's index in Switches, e.g. Switches [3, 7] and level 7 give index 1 and stage 2,
        /// while level 5 is absent and returns early with isSkinStageChanged false.
        /// </summary>
        public void SetLevel(int newLevel, float newSize, out bool isSkinStageChanged)
        {
            if (newLevel > _level)
            {
                _lvlupEffect.Play();
            }
            
            _level = newLevel;
            
            var switchId = 0;

            SetViewSize(newSize);

            if (newLevel != 0)
            {
                switchId = _skinData.Switches.IndexOf(newLevel);

                if (switchId == -1)
                {
                    isSkinStageChanged = false;
                    
                    return;
                }
                else
                {
                    switchId++;
                }
            }
            
            isSkinStageChanged = true;
            
            _skin.SetStage(switchId);
            
            var stage = _skin.GetCurrentStage();

            // Only the current stage's renderers are kept, so later material and visibility
            // changes skip other stages.
            _renderers = stage.GetComponentsInChildren<Renderer>().ToList();
        }

        /// <summary>
        /// For the own player a single lazily made copy of the configured material is shared by all
        /// renderers; other players only become visible again.
        /// </summary>
        public void SetAlive()
        {
            _isAlive = true;

            if (_isSelf)
            {
                if (_aliveMaterial == null)
                {
                    _aliveMaterial = Instantiate(_config.View.PlayerRegularMaterial);
                }

                // Assigns to every renderer in the current stage, so _renderers must already be
                // filled by SetLevel.
                _renderers.ForEach((r) =>
                {
                    r.material = _aliveMaterial;
                });
            }
            else
            {
                _renderers.ForEach(r => r.enabled = true);
            }
        }

        /// <summary>
        /// Mirrors SetAlive: the own player gets the dead material copy, other players are hidden.
        /// </summary>
        public void SetDead()
        {
            _isAlive = false;

            if (_isSelf)
            {
                if (_deadMaterial == null)
                {
                    _deadMaterial = Instantiate(_config.View.PlayerDeadMaterial);
                }
                
                _renderers.ForEach((r) =>
                {
                    r.material = _deadMaterial;
                });
            }
            else
            {
                _renderers.ForEach(r => r.enabled = false);
            }
        }
        
        /// <summary>
        /// The size is relative to the base size, e.g. size 2 with a base size of 0.5 gives a final
        /// scale of 1. Trail width and effect scales change at once; only the skin scale is tweened
        /// unless tweening is false.
        /// </summary>
        private void SetViewSize(float size, bool tweening = true)
        {
            size *= _config.Core.PlayersConfig.BaseSize;

            _boostedTrailRenderer.widthMultiplier = size;

            _onFireEffect.transform.localScale = _fireEffectBaseScale * size;
            _bubblesEffect.transform.localScale = _bubblesEffectBaseScale * size;

            // A running growth tween is killed first so two tweens do not drive the skin scale at
            // once.
            if (_scaleTweener != null && _scaleTweener.active)
            {
                _scaleTweener.Kill();
            }
            
            if (tweening)
            {
                _scaleTweener = _skin.transform.DOScale(Vector3.one * size, _config.View.PlayerGrowthTweenTime).SetEase(_config.View.PlayerGrowthEasingCurve);
            }
            else
            {
                _skin.transform.localScale = Vector3.one * size;
            }
        }

        public void SetPoisoned(bool value)
        {
            if (value)
            {
                _poisonedTrailEffect.Play();
                // Scale and lifetime grow with level: level 0 gives 0.5, level 3 gives 2.
                _poisonedTrailEffect.transform.localScale = Vector3.one * (_level + 1) / 2f;
                _poisonedTrailEffect.startLifetime = (_level + 1) / 2f;
            }
            else
            {
                _poisonedTrailEffect.Stop();
            }
        }

        public void OnSpeedBoosted(bool val)
        {
            if (val)
            {
                _boostedBodyEffect.Play();
                _boostedTrailEffect.Play();

                _boostedTrailRenderer.enabled = true;

            }
            else
            {
                _boostedBodyEffect.Stop();
                _boostedTrailEffect.Stop();
                
                _boostedTrailRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Particles play even when the player is dead; the shader change runs only for a living
        /// player. Turning off while dead only stops the particles.
        /// </summary>
        public async void SetOnFire(bool value)
        {
            KillLineEffectsTweens();
            
            if (value)
            {
                // The object is reactivated first because turning the effect off deactivates it.
                _onFireEffect.gameObject.SetActive(true);
                _onFireEffect.Play(true);

                if (_isAlive)
                {
                    // The material values are read and changed only two frames after the call.
                    await Observable.IntervalFrame(2).First();
                    
                    // The start value comes from the first renderer and is then written to all of
                    // them, so all renderers stay in step with one value.
                    float inlineVal = _renderers.First().material.GetFloat("_InLine");
                    
                    _renderers.ForEach((r) =>
                    {
                        r.material.SetTexture("_DifLine", _burntBurgerTexture);
                        r.material.SetFloat("_InLineFlag", 1);
                        r.material.SetFloat("_FolowLineFlag", 1);
                    });

                    // Moves `_InLine` linearly to 0.2 over 2.5 seconds.
                    _fireInTween = DOTween.To(() => inlineVal, (newValue) =>
                    {
                        inlineVal = newValue;
                        
                        _renderers.ForEach((r) =>
                        {
                            r.material.SetFloat("_InLine", inlineVal);
                        });
                    }, 0.2f, 2.5f).SetEase(Ease.Linear);
                }
            }
            else
            {
                if (!_isAlive)
                {
                    _onFireEffect.Stop(true);
                    
                    return;
                }

                _onFireEffect.gameObject.SetActive(false);
                
                float inlineVal = _renderers.First().material.GetFloat("_InLine");

                // Moves `_InLine` to 1.8 over one second, then stops the particles and clears both
                // flags on every renderer.
                _fireOutTween = DOTween.To(() => inlineVal, (newValue) =>
                {
                    inlineVal = newValue;

                    _renderers.ForEach((r) =>
                    {
                        r.material.SetFloat("_InLine", inlineVal);
                    });
                }, 1.8f, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    _onFireEffect.Stop(true);
                    
                    _renderers.ForEach((r) =>
                    {
                        r.material.SetFloat("_InLineFlag", 0);
                    });
                    
                    _renderers.ForEach((r) =>
                    {
                        r.material.SetFloat("_FolowLineFlag", 0);
                    });
                });
            }
        }

        /// <summary>
        /// Runs only for a living player. Turning on is a chain: `_FixLight` to 0.85 over 0.35
        /// seconds, then the flags are set and `_InLine` goes to 0.3 over 2 seconds. Turning off
        /// reverses it: `_InLine` to 1.1 over one second, flags cleared, then `_FixLight` back to 1
        /// over 0.35 seconds.
        /// </summary>
        public async void OnAffectedByFog(bool val)
        {
            KillLineEffectsTweens();
            
            if (_isAlive)
            {
                if (val)
                {
                    // `_FixLight` is read before the two-frame wait, while `_InLine` is read only
                    // when the first tween completes.
                    float fixLight = _renderers.First().material.GetFloat("_FixLight");
                    
                    await Observable.IntervalFrame(2).First();
                    
                    _renderers.ForEach((r) =>
                    {
                        r.material.SetTexture("_DifLine", _frozenBurgerTexture);
                    });
                    
                    _freezeInTween1 = DOTween.To(() => fixLight, (newValue) =>
                    {
                        fixLight = newValue;
                        
                        _renderers.ForEach((r) =>
                        {
                            r.material.SetFloat("_FixLight", fixLight);
                        });
                    }, .85f, 0.35f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        float inlineVal = _renderers.First().material.GetFloat("_InLine");
                    
                        _renderers.ForEach((r) =>
                        {
                            r.material.SetFloat("_InLineFlag", 1);
                            r.material.SetFloat("_FolowLineFlag", 1);
                        });

                        // Created inside the completion callback, so this field stays unset until
                        // the first stage ends.
                        _freezeInTween2 = DOTween.To(() => inlineVal, (newValue) =>
                        {
                            inlineVal = newValue;
                        
                            _renderers.ForEach((r) =>
                            {
                                r.material.SetFloat("_InLine", inlineVal);
                            });
                        }, .3f, 2f).SetEase(Ease.Linear);
                    });
                }
                else
                {
                    float inlineVal = _renderers.First().material.GetFloat("_InLine");
                    float fixLight = _renderers.First().material.GetFloat("_FixLight");

                    _freezeOutTween1 = DOTween.To(() => inlineVal, (newValue) =>
                    {
                        inlineVal = newValue;
                        
                        _renderers.ForEach((r) =>
                        {
                            r.material.SetFloat("_InLine", inlineVal);
                        });
                    },  1.1f, 1f).SetEase(Ease.Linear).OnComplete(
                        () =>
                        {
                            _renderers.ForEach((r) =>
                            {
                                r.material.SetFloat("_InLineFlag", 0);
                            });

                            _renderers.ForEach((r) =>
                            {
                                r.material.SetFloat("_FolowLineFlag", 0);
                            });

                            // Started only after the line flags are cleared, so the light change
                            // is the last step of the reversal.
                            _freezeOutTween2 = DOTween.To(() => fixLight, (newValue) =>
                            {
                                fixLight = newValue;

                                _renderers.ForEach((r) =>
                                {
                                    r.material.SetFloat("_FixLight", fixLight);
                                });
                            },  1f, 0.35f).SetEase(Ease.Linear);
                        });
                }
            }
        }

        public void GotInBubbles(bool val)
        {
            if (val)
            {
                _bubblesEffect.Play();
            }
            else
            {
                _bubblesEffect.Stop();
            }
        }

        /// <summary>
        /// Kill(true) completes each tween first, so values jump to their ends and completion
        /// callbacks run. Each first-stage tween is killed before its second stage, so a second
        /// stage started by that callback is also completed and killed right away.
        /// </summary>
        private void KillLineEffectsTweens()
        {
            if (_fireInTween != null)
            {
                _fireInTween.Kill(true);
            }
            
            if (_fireOutTween != null)
            {
                _fireOutTween.Kill(true);
            }
            
            _freezeInTween1.Kill(true);
            _freezeInTween2.Kill(true);
            _freezeOutTween1.Kill(true);
            _freezeOutTween2.Kill(true);
        }
    }
}    
