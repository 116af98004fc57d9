/*
 * Owns two audio sources, one for music and one for effects, plus a low-pass filter; Start plays
 * whatever music clip is assigned, and other code mutes, swaps or plays through it, as Ex.play
 * does for effects.
 */
using CommonCode;
using UnityEngine;

namespace Game
{
    public class SndMgr : MonoBehaviour
    {
        [SerializeField]
        AudioSource _bgm;

        [SerializeField]
        AudioSource _snd;

        [SerializeField]
        AudioLowPassFilter _filter;

        public static SndMgr Inst
        {
            get { return Glb<SndMgr>.Inst; }
        }

        public bool BgmMute
        {
            get { return _bgm.mute; }
            set { _bgm.mute = value; }
        }

        public bool SndMute
        {
            get { return _snd.mute; }
            set { _snd.mute = value; }
        }

        void Start()
        {
            _bgm.Play();
        }

        public void playSnd(AudioClip clip, float volume = 1)
        {
            // PlayOneShot lets effects overlap rather than cut each other off.
            _snd.PlayOneShot(clip, volume);
        }

        public void setFilterEnbale(bool isEnable)
        {
            _filter.enabled = isEnable;
        }

        /// <summary>
        /// A non-empty path changes the clip; isPlay plays it, else it stops. isFade is not used.
        /// </summary>
        public void changeBgm(string path, bool isPlay, bool isFade)
        {
            if (!string.IsNullOrEmpty(path)) _bgm.clip = Resources.Load<AudioClip>(path);
            // Play restarts the clip from its beginning even when it is already playing.
            if (isPlay) _bgm.Play();
            else _bgm.Stop();
        }
    }
}
