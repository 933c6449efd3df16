/*
 * Runs a one-second countdown on the label "left_count_label" under the given transform.
 * StartCount shows the clock, stops any running countdown and starts RefreshFrame through
 * CoroutineProxy. Each second, RefreshFrame decrements the count and redraws the label. When the
 * count drops below zero, Reset stops the coroutine, clears the label and hides the object.
 */
using System.Collections;
using DummyWorld;
using UnityEngine;
using UnityEngine.UI;

namespace Modules_Dummy
{
    public class DummyAlarmClock
    {
        private Text _leftCountLabel;
        private int _totalTime;
        private Coroutine _countDownHandle;

        private Transform _clockTransform;

        public Transform transform
        {
            get { return _clockTransform; }
            set { _clockTransform = value; }
        }

        public GameObject gameObject => transform.gameObject;

        public DummyAlarmClock(Transform t)
        {
            _clockTransform = t;
            // The transform must have a child "left_count_label" with a Text, or construction
            // fails.
            _leftCountLabel = transform.Find("left_count_label").GetComponent<Text>();
        }

        public void StartCount(int totalTime)
        {
            _totalTime = totalTime;
            CDebug.Log(DebugType.UGUI, "[DummyAlarmClock StartCount] _totalTime = {0}", _totalTime);
            // A zero or negative time leaves the clock as it was: it is neither shown nor hidden.
            if (_totalTime <= 0)
            {
                return;
            }

            _leftCountLabel.text = _totalTime.ToString();
            gameObject.SetActive(true);
            // Stopping first keeps one coroutine at a time decrementing the shared _totalTime.
            StopCountDown();
            _countDownHandle = CoroutineProxy.Start(RefreshFrame());
        }

        private IEnumerator RefreshFrame()
        {
            do
            {
                // Example: StartCount(3) shows 3, then 2, 1 and 0 a second apart; one second later
                // the count is -1 and Reset hides the clock.
                yield return new WaitForSeconds(1.0f);
                _totalTime--;
                if (_totalTime < 0)
                {
                    Reset();
                    yield return null;
                }

                CDebug.Log(DebugType.UGUI, "[DummyAlarmClock RefreshFrame]_totalTime = {0}", _totalTime);
                if (_totalTime >= 0)
                {
                    _leftCountLabel.text = _totalTime.ToString();
                }
                else
                {
                    Reset();
                }
            } while (_totalTime >= 0);
        }

        private void StopCountDown()
        {
            if (_countDownHandle != null)
            {
                CoroutineProxy.Stop(_countDownHandle);
                _countDownHandle = null;
            }
        }

        public void Reset()
        {
            StopCountDown();
            _leftCountLabel.text = "";
            gameObject.SetActive(false);
        }
    }
}
