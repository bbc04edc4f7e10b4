using System;
using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// Treats all fingers as one gesture: the first Began starts it and the first Ended or Canceled
    /// after that closes it.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        public event Action onFirstTouchPressed;

        public event Action onRemainingTouchReleased;

        public float durationOfLastTouch {
            get {
                return _durationOfLastTouch;
            }
        }

        public float distanceOfLastTouch {
            get {
                return _distanceOfLastTouch;
            }
        }

        private bool _isTouchDown = false;
 
        private Vector2 _positionStartedTouch;

        private float _distanceOfLastTouch;

        private float _timeStartedTouch;

        private float _durationOfLastTouch;

        void Update()
        {
            // Touches are scanned in index order, so a Began and an Ended in the same frame are
            // handled in that order.
            for (int i = 0; i < Input.touchCount; i++) {
                if (Input.GetTouch(i).phase == TouchPhase.Began) {
                    OnPressed(Input.GetTouch(i).position);
                } else if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled) {
                    OnReleased(Input.GetTouch(i).position);
                }
            }
        }

        //Triggers when a touch down is detected. Will trigger once.
        private void OnPressed(Vector2 touchPosition)
        {
            // Extra fingers during a gesture do not restart the timer or move the start point.
            if (!_isTouchDown) {
                _isTouchDown = true;
                // Unscaled real time is used, so durations stay correct when Time.timeScale is 0.
                _timeStartedTouch = Time.realtimeSinceStartup;
                _positionStartedTouch = touchPosition;

                if (onFirstTouchPressed != null) { 
                    onFirstTouchPressed();
                }
            }
        }

        //Triggers when remaining touches are released. Will trigger once.
        private void OnReleased(Vector2 releasePosition)
        {
            if (_isTouchDown) {
                _isTouchDown = false;
                // The first finger lifted ends the gesture even if others remain down, despite the
                // event's name. Distance is measured in screen pixels, from the first finger's
                // start to that release point.
                _durationOfLastTouch = Time.realtimeSinceStartup - _timeStartedTouch;
                _distanceOfLastTouch = Vector2.Distance(releasePosition, _positionStartedTouch);

                if (onRemainingTouchReleased != null) { 
                    onRemainingTouchReleased();
                }
            }
        }
    }
}
