/*
 * Full-screen colour flash, driven through static calls on the one instance that registers itself
 * in Awake. Start hides the mask, and each flash shows it and tweens the image alpha with the
 * serialized curves. With a positive timeIn, alpha first runs 0 to 1 along _fadeCurveIn; otherwise
 * the colour is shown as given. A second tween then follows _fadeCurveOut after an optional hold.
 * onFadeIn runs when that tween starts and onFadeOut when it ends, and then the mask hides again.
 */
using System;
using CommonCode;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace Game
{
    public class Ui_GlbMask : MonoBehaviour
    {
        [SerializeField]
        Image _screenImg;

        [SerializeField]
        AnimationCurve _fadeCurveIn;

        [SerializeField]
        AnimationCurve _fadeCurveOut;

        Tweener _flashTween;

        /// <summary>
        /// Shows or hides the GameObject of the instance registered in Awake.
        /// </summary>
        public static void to(bool bEnable)
        {
            Glb<Ui_GlbMask>.Inst.gameObject.to(bEnable);
        }

        /// <summary>
        /// Overload without a hold: it passes 0 as timeStay, so the second phase begins as soon as
        /// the first ends.
        /// </summary>
        public static void flashScreen(Color color,
                                       float timeIn,
                                       float timeOut,
                                       Action onFadeIn = null,
                                       Action onFadeOut = null)
        {
            Glb<Ui_GlbMask>.Inst.flash(color, timeIn, 0, timeOut, onFadeIn, onFadeOut);
        }

        public static void flashScreen(Color color,
                                       float timeIn,
                                       float timeStay,
                                       float timeOut,
                                       Action onFadeIn = null,
                                       Action onFadeOut = null)
        {
            Glb<Ui_GlbMask>.Inst.flash(color, timeIn, timeStay, timeOut, onFadeIn, onFadeOut);
        }
        
        /// <summary>
        /// Registers this object as the instance that every static method goes through.
        /// </summary>
        void Awake()
        {
            Glb<Ui_GlbMask>.Inst = this;
        }

        /// <summary>
        /// The mask stays hidden until a flash starts.
        /// </summary>
        void Start()
        {
            to(false);
        }

        void flash(Color color,
                   float timeIn,
                   float timeStay,
                   float timeOut,
                   Action onFadeIn,
                   Action onFadeOut)
        {
            // Kills the tween of a flash still running. A plain Kill does not fire OnComplete, so
            // the interrupted flash never runs its onFadeOut or its hide.
            if(_flashTween != null)
            {
                _flashTween.Kill();
            }

            to(true);
            if(timeIn > 0)
            {
                // color is a local copy captured by the setters. Each setter changes only its
                // alpha and writes it back, so the RGB stays fixed for the whole flash.
                color.a = 0;
                _screenImg.color = color;
                // Phase one tweens a value from 0 to 1 over timeIn, shaped by _fadeCurveIn, and
                // uses it as the alpha.
                _flashTween = DOTween.To(()=>
                {
                    return 0f;
                },
                (val)=>
                {
                    color.a = val;
                    _screenImg.color = color;
                }, 1f, timeIn)
                .SetEase(_fadeCurveIn)
                .OnComplete(()=>{
                    // The second tween is created only when phase one completes, and it replaces
                    // _flashTween, so a later flash kills whichever phase is current.
                    _flashTween =
                        DOTween.To(()=>
                        {
                            return 0f;
                        },
                        (val)=>
                        {
                            color.a = val;
                            _screenImg.color = color;
                        }, 1f, timeOut)
                        .SetEase(_fadeCurveOut)
                        .OnStart(()=>{
                            // OnStart fires after any delay set below, so onFadeIn runs when the
                            // hold ends and not when phase one ends.
                            if(onFadeIn != null)
                            {
                                onFadeIn();
                            }
                        })
                        .OnComplete(()=>{
                            if(onFadeOut != null)
                            {
                                onFadeOut();
                            }
                            // Hides the mask once the second phase has finished.
                            to(false);
                        });

                    if(timeStay > 0)
                    {
                        // Delays the second phase by timeStay. For example, flashScreen(c, 0.2,
                        // 0.5, 0.3) gives 0.2 s in, a 0.5 s hold and 0.3 s out.
                        _flashTween.SetDelay(timeStay);
                    }
                });
            }   
            else
            {
                // No fade-in here: the colour keeps its given alpha, through any hold, until the
                // second tween's first update sets the alpha from the curve.
                _screenImg.color = color;
                _flashTween =
                    DOTween.To(()=>
                    {
                        return 0f;
                    },
                    (val)=>
                    {
                        color.a = val;
                        _screenImg.color = color;
                    }, 1f, timeOut)
                    .SetEase(_fadeCurveOut)
                    .OnStart(()=>{
                            if(onFadeIn != null)
                            {
                                onFadeIn();
                            }
                        })
                    .OnComplete(()=>{
                        if(onFadeOut != null)
                        {
                            onFadeOut();
                        }
                        to(false);
                    });

                if(timeStay > 0)
                {
                    _flashTween.SetDelay(timeStay);
                }
            }     
        }
    }
}
