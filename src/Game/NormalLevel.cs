/*
 * Runs one stage: init sorts the cake's pre-placed blocks into candles and cherries by angle,
 * start shows the battle UI and spins the cake in a coroutine on the Glb root, and onTouchDown
 * throws a candle at the cake's current front, setting the status that isEnd reports. coEnd stops
 * the spin; continuePlay removes the losing candle and resumes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonCode;
using DG.Tweening;
using UnityEngine;

namespace Game
{
    /// <summary>A stage: the cake spins, each tap throws a candle at its front; a candle already there loses, hp candles stuck win.</summary>
    public class NormalLevel : IGame_Level
    {
        const float _throwTime = 0.15f;
        Data_Level _data;
        Transform _cake;
        int _hp;
        eLevelStatus _status;
        float _spin;
        bool _isSpin;
        GameObject _fallen;
        // Cake-local angles, Atan2(x, z) in degrees: a spin s turns angle a to a + s, so the front (local -Z, towards the camera) is 180 - s.
        Dictionary<Transform, float> _candles = new Dictionary<Transform, float>(), _cherries = new Dictionary<Transform, float>();

        public Data_Level rLevelData { get { return _data; } }

        protected virtual float rSpeed { get { return _data._rotSpeed; } }

        public void init(Data_Level data, GameObject cake)
        {
            _data = data;
            _cake = cake.transform;
            _hp = data._hp;
            // Blocks come from the cake's userdata; without them the stage starts with no blocks,
            // though _hp is already set.
            List<Transform> blocks = cake.getUserdata<List<Transform>>();
            if (blocks == null) return;
            foreach (Transform block in blocks)
            {
                // Angles come from the block's world offset at init; a block carrying a
                // Game_CandleSample counts as a candle already in place, any other block as a
                // cherry.
                Vector3 d = block.position - _cake.position;
                (block.GetComponent<Game_CandleSample>() != null ? _candles : _cherries)[block] = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            }
        }

        public void start()
        {
            showUi();
            spin();
        }

        void showUi()
        {
            Glb.glbInst(Vals.Inst._ui._uiBattle.loaded).to(true);
            Glb<Ui_Battle>.Inst.onMsg("ui_level_init", _hp);
        }

        void spin()
        {
            _isSpin = true;
            Glb.startCo(coSpin());
        }

        IEnumerator coSpin()
        {
            while (_isSpin && _cake != null)
            {
                // The spin grows without wrapping: at 90 degrees per second, 0.5 s adds 45. The
                // 295 degree tilt about X is applied after the spin about the cake's own axis.
                _spin += rSpeed * Time.deltaTime;
                _cake.rotation = Quaternion.Euler(295, 0, 0) * Quaternion.Euler(0, _spin, 0);
                yield return null;
            }
        }

        static bool near(float a, float b)
        {
            // DeltaAngle wraps, so 355 and 5 are 10 apart and count as near.
            return Mathf.Abs(Mathf.DeltaAngle(a, b)) < 15;
        }

        public void onTouchDown(bool isDown)
        {
            // Taps after a win or a loss are ignored until continuePlay resets the status.
            if (_status != eLevelStatus.none) return;
            // For a spin of 200, front is Repeat(-20, 360) = 340.
            float front = Mathf.Repeat(180 - _spin, 360);
            // 1 up and 1.5 out from the centre, at the front angle in cake space.
            Vector3 localPos = Quaternion.Euler(0, front, 0) * new Vector3(0, 1, 1.5f);
            Transform candle = Object.Instantiate(Resources.Load<GameObject>("prefab/objs/" + Game_SaveLoad.sSelectCandle), _cake).transform;
            Transform cam = Camera.main.transform;
            candle.position = cam.position + cam.forward * 2;
            // The target is taken at tap time while the cake keeps turning, so on completion the
            // candle is set to localPos to sit at the front angle.
            Tweener tween = candle.DOMove(_cake.position + _cake.rotation * localPos, _throwTime);
            // The check runs before the new candle is stored, so it tests only candles that were
            // already there.
            if (_candles.Values.Any(a => near(a, front)))
            {
                _status = eLevelStatus.lose;
                _fallen = candle.gameObject;
                tween.OnComplete(() => candle.DOMove(candle.position + Vector3.down * 5, 0.5f));
                return;
            }
            _candles[candle] = front;
            tween.OnComplete(() => candle.localPosition = localPos);
            foreach (Transform cherry in _cherries.Keys.Where(k => near(_cherries[k], front)).ToList())
            {
                Ui_Misc.Inst.StartIE(new getCherryData { cherry = 1, startObj = cherry.gameObject, bright = 1 });
                _cherries.Remove(cherry);
                Object.Destroy(cherry.gameObject);
            }
            Glb<Ui_Battle>.Inst.onMsg("ui_level_onHpChange", --_hp);
            if (_hp == 0) _status = eLevelStatus.win;
        }

        public eLevelStatus isEnd()
        {
            return _status;
        }

        public IEnumerator coEnd()
        {
            _isSpin = false;
            Ui_Misc.Inst.setLevelShowLock(true);
            // Waits one throw duration so the last thrown candle can finish its flight.
            yield return new WaitForSeconds(_throwTime);
        }

        public void continuePlay()
        {
            Object.Destroy(_fallen);
            _status = eLevelStatus.none;
            // Snaps the camera (time -1) to the battle start pose; the spin angle carries on from
            // where it stopped.
            Camera.main.transform.transTo(Glb<Game_Scene_Battle>.Inst.getScenePos("_pos_startCam"), -1);
            showUi();
            spin();
        }

        public void endCandlesFall(bool isSmall)
        {
            foreach (Transform candle in _candles.Keys)
            {
                // Unparenting stops the candle from following the spin; pre-placed candles fall
                // too.
                candle.SetParent(null);
                candle.DOMove(candle.position + Vector3.down * 5, isSmall ? 0.3f : 0.5f).OnComplete(() => candle.gameObject.safeDestory());
            }
        }
    }
}
