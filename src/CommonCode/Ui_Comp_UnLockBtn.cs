using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;


namespace CommonCode
{
	/// <summary>
	/// Button whose cover sinks toward its frame while pressed; when locked it ignores press
	/// and click, while a release still lifts the cover.
	/// </summary>
	public class Ui_Comp_UnLockBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		[SerializeField]
		RectTransform _coverRect;

		[SerializeField]
		RectTransform _frameRect;

		[SerializeField]
		[Range(0, 1)]
		float _pressThick = 0.25f;

		[SerializeField]
		UnityEngine.Events.UnityEvent _onClick;

		[SerializeField]
		RectTransform _unlockSnaleRect;

        bool _isCanClick = true;


        Vector3 _coverStartPos;
        void Start()
        {
            _coverStartPos = _coverRect.localPosition;
        }

        public void OnPointerDown(PointerEventData eventData)
		{
            if (!_isCanClick)
            {
                return;
            }

            // Moves the cover a fraction of its offset from the frame: with an offset of (0,8,0)
            // and _pressThick 0.25, the cover sits 2 units above the frame.
            Vector3 offset = (_coverRect.localPosition - _frameRect.localPosition) * _pressThick;
			_coverRect.localPosition = _frameRect.localPosition + offset;
			SndMgr.Inst.playSnd(Vals.Inst._snd._snd_ui_button_pressed.loaded);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
            // Restores the position saved in Start, also when the lock was set while the cover was
            // held down.
            _coverRect.localPosition = _coverStartPos;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
            if (!_isCanClick)
            {
                return;
            }

            _onClick.Invoke();
		}

        /// <summary>
        /// Only sets the colours of the two images; the caller picks them to match the locked or
        /// unlocked look.
        /// </summary>
        public void SetCanClick(bool isCanClick, Color frameColor, Color coverColor)
        {
            this._isCanClick = isCanClick;
            _frameRect.GetComponent<Image>().color = frameColor;
            _coverRect.GetComponent<Image>().color = coverColor;
        }
	}
}
