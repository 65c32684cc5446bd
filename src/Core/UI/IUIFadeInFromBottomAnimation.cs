/*
 * Default interface methods that fade a UI object's CanvasGroup alpha from 0 to 1, some also
 * raising the object up from below its position. The shorter overloads fall back to 0.5 seconds
 * and an ease-in-out curve. The implementer must be a MonoBehaviour, because every method casts
 * this to one. All variants start their routine on the implementing object under the same name,
 * "onEnableCoroutine".
 */
using UnityEngine;

namespace Core.UI {
    public interface IUIFadeInFromBottomAnimation {
        public void FadeInFromBottomAnimation() {
            FadeInFromBottomAnimation(.5f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }
        public void FadeInFromBottomAnimation(float duration) {
            FadeInFromBottomAnimation(duration, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        }
        public void FadeInFromBottomAnimation(AnimationCurve customCurve) {
            FadeInFromBottomAnimation(.5f, customCurve);
        }

        /// <summary>
        /// Uses the realtime progress helper, while the two moving variants use Routine.Progress.
        /// </summary>
        public void FadeInAnimation(float duration, AnimationCurve customCurve) {
            CanvasGroup group = UIExtentions.CanvasGroup(this as MonoBehaviour);
            var enum_ = Routine.ProgressRealtime((prog) => {
                group.alpha = Mathf.Lerp(0f, 1f, prog);
            }, duration, customCurve);

            Routine.Play("onEnableCoroutine", enum_, this as MonoBehaviour);
        }

        public void FadeInFromBottomAnimation(float duration, AnimationCurve customCurve) {
            CanvasGroup group = UIExtentions.CanvasGroup(this as MonoBehaviour);
            // startPos is read once, so the object moves from 100 units below its position at call
            // time back up to that position.
            Vector3 startPos = (this as MonoBehaviour).transform.position;
            var enum_ = Routine.Progress((prog) => {
                // Stops updating if the CanvasGroup has been destroyed while the animation runs.
                if (group == null) return;
                group.alpha = Mathf.Lerp(0f, 1f, prog);
                (this as MonoBehaviour).transform.position = Vector3.Lerp(startPos - new Vector3(0f, 100f, 0f), startPos, prog);
            }, duration, customCurve);

            Routine.Play("onEnableCoroutine", enum_, this as MonoBehaviour);
        }

        public void FadeInFromBottomAnimationLocal(float duration, AnimationCurve customCurve) {
            CanvasGroup group = UIExtentions.CanvasGroup(this as MonoBehaviour);
            // Moves in local space and by only 2 units, relative to the parent.
            Vector3 startPos = (this as MonoBehaviour).transform.localPosition;
            var enum_ = Routine.Progress((prog) => {
                if (group == null) return;
                group.alpha = Mathf.Lerp(0f, 1f, prog);
                (this as MonoBehaviour).transform.localPosition = Vector3.Lerp(startPos - new Vector3(0f, 2f, 0f), startPos, prog);
            }, duration, customCurve);

            Routine.Play("onEnableCoroutine", enum_, this as MonoBehaviour);
        }
    }
}
