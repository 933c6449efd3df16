/*
 * Drives a seat's countdown ring. StartCountDown records start and end timestamps in milliseconds;
 * the *1000 conversions treat DateTimeUtils.GetTimeStamp that way. A coroutine hosted on UIPokdeng
 * then runs each frame, shrinking the Image fill from 1 toward 0 and shading it from green through
 * yellow to red. Once the time is past the end, ClearData stops the coroutine, resets the state
 * and hides the object. A call that passes no countTime uses the duration from SetSpeakTime, and
 * ClearData zeroes that duration, so it must be set again before each such call.
 */
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Pokdeng
{
    public class PokdengSeatClock
    {
        public Transform transform;
        public GameObject gameObject;
        private Image _timeImg;

        private Coroutine _countDownHandler;

        private int _speakTime = 0;
        private long _startTime = 0;
        private long _endTime = 0;
        private long _curTime = 0;
        private bool isPlaying = false;
        private float _progressRadii = 60;

        public PokdengSeatClock(Transform t)
        {
            transform = t;
            gameObject = transform.gameObject;
            BindUI();
        }

        private void BindUI()
        {
            _timeImg = transform.GetComponent<Image>();
        }

        public void StartCountDown(float countTime = 0f , int leftSpeakTime = 0)
        {
            // A second call while a countdown runs is ignored; ClearData must run first to
            // restart.
            if (isPlaying) return;
            isPlaying = true;
            var time = countTime == 0 ? _speakTime : (int)(countTime * 1000);
            _speakTime = time;
            _startTime = DateTimeUtils.GetTimeStamp();
            // leftSpeakTime backdates the start so the ring begins partly used. For example,
            // countTime 15 and leftSpeakTime 10 give time 15000, move the start back 5000 ms, and
            // put the end 10000 ms from now.
            if (leftSpeakTime > 0) _startTime -= time - (leftSpeakTime * 1000);
            _curTime = DateTimeUtils.GetTimeStamp();
            _endTime = _startTime + time;
            _timeImg.fillAmount = 1f;
            _timeImg.color = Color.green;
            Show();
            _countDownHandler = UIPokdeng.StartCoroutine(Update());
        }

        System.Collections.IEnumerator Update()
        {
            while (true)
            {
                yield return Yielders.EndOfFrame;
                // The expiry check uses the time read on the previous frame. The first frame past
                // the end is therefore still drawn with a percentage above 1, and the next frame
                // clears.
                if (_curTime > _endTime)
                {
                    ClearData();
                    break;
                }
                _curTime = DateTimeUtils.GetTimeStamp();
                float goneTime = _curTime - _startTime;
                // Requires _speakTime above 0. If both countTime and SetSpeakTime were 0, this
                // float division gives infinity or NaN.
                float timePercentage = goneTime / _speakTime;
                _timeImg.fillAmount = 1 - timePercentage;
                MoveCristalTailIcon(360f * timePercentage);
                ChangeColorByPercentage(timePercentage * 100f);
            }
        }
        //移动水晶球尾部
        private void MoveCristalTailIcon(float angle)
        {
            var x = _progressRadii * Mathf.Cos((90 - angle) * Mathf.Deg2Rad);
            var y = _progressRadii * Mathf.Sin((90 - angle) * Mathf.Deg2Rad);
        }

        public void SetSpeakTime(int time)
        {
            _speakTime = time * 1000;
        }

        /// <summary>
        /// Maps elapsed percent to a colour. Up to 25 it is pure green, red rises to yellow by 50,
        /// green falls by 75, and beyond that it is pure red. For example, 37.5 gives r = 127.5 and
        /// g = 255, a yellow-green.
        /// </summary>
        private void ChangeColorByPercentage(float percentage)
        {
            float r = 0;
            float g = 0;
            if (percentage <= 25)
            {
                r = 0;
                g = 255;
            }
            else if (percentage <=50)
            {
                r = 255 * (percentage - 25)/25;
                g = 255;
            }
            else if (percentage <= 75)
            {
                r = 255;
                g = 255 * (75 - percentage) / 25;
            }
            else
            {
                r = 255;
                g = 0;
            }
            _timeImg.color = new Color(r / 255f,g / 255f,0);
        }

        public void ClearData()
        {
            // When time runs out, ClearData is called from inside the coroutine itself, so the
            // coroutine is stopped here before the loop's break is reached.
            UIPokdeng.StopCoroutine(_countDownHandler);
            _countDownHandler = null;
            isPlaying = false;
            _speakTime = 0;
            Hide();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
