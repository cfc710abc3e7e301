/*
 * Times each press from down to up so that a short tap can be told apart from a longer hold or
 * drag.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen.Cutscene
{
    class ComicsTouchJudge
    {
        TimeTracker touchTimeTracker = new TimeTracker();

        bool isTouched = false;

        float touchDuration = 0;

        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        private float judgeAsSlightTouchDuration = 0.2f;

        public ComicsTouchJudge(float judgeAsSlightTouchDuration)
        {
            this.judgeAsSlightTouchDuration = judgeAsSlightTouchDuration;
            touchTimeTracker.Reset();
        }

        public void RecordTouch(Vector2 touchPosition)
        {
            ResetTimeTracker();
            isTouched = true;
        }

        public void RecordTouchTracking(Vector2 touchPosition)
        {
            // do nothing!
        }

        public void RecordTouchRelease(Vector2 touchPosition)
        {
            if (isTouched == true)
            {
                // Only a release that follows a recorded touch updates the duration; a release
                // without one keeps the previous value.
                touchDuration = touchTimeTracker.ElapsedTime;
                ResetTimeTracker();
                isTouched = false;
            }
        }

        void ResetTimeTracker()
        {
            touchTimeTracker.Reset();
        }

        /// <summary>
        /// Before any release touchDuration is 0, so this returns true. With a threshold of 0.25, a
        /// 0.1 s press counts as slight and a 0.3 s press does not.
        /// </summary>
        public bool IsTouchedSlightly()
        {
            return touchDuration < judgeAsSlightTouchDuration;
        }

    }
}
