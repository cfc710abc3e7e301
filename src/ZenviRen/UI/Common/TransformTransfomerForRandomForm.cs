/*
 * Sets chosen local position, rotation and scale components to random values, each axis enabled by
 * its own flag and drawn from a Vector2 range with x as the lower and y as the upper bound. Axes
 * whose flag is off keep their current value. Awake records the starting transform and then
 * applies, and OnEnable applies again, so every enable rolls new values. On first activation both
 * run, and the second roll is the one that stays. Odin inspector buttons run Apply, ResetDefault
 * and Record in the editor, and each inline Reset button collapses one range to the axis's current
 * value.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace ZenviRen.UI.Common 
{

    /// <summary>
    /// 오브젝트(주로 무작위 등장 파츠)의 트랜스폼을 지정된 범위 안에서 무작위로 설정해준다.
    /// </summary>
    public class TransformTransfomerForRandomForm : UIBehaviour
    {
        /// <summary>
        /// Each use flag pairs with the Vector2 in the same horizontal group and decides whether
        /// that axis is randomized.
        /// </summary>
        [SerializeField, BoxGroup("Position"), HorizontalGroup("Position/positionX"), HideLabel] private bool usePositionX;
        [SerializeField, HorizontalGroup("Position/positionX"), InlineButton("ResetPositionX", "Reset"), LabelText("positionX")] private Vector2 positionX;
        [SerializeField, HorizontalGroup("Position/positionY"), HideLabel] private bool usePositionY;
        [SerializeField, HorizontalGroup("Position/positionY"), InlineButton("ResetPositionY", "Reset"), LabelText("positionY")] private Vector2 positionY;
        [SerializeField, HorizontalGroup("Position/positionZ"), HideLabel] private bool usePositionZ;
        [SerializeField, HorizontalGroup("Position/positionZ"), InlineButton("ResetPositionZ", "Reset"), LabelText("positionZ")] private Vector2 positionZ;
        
        [SerializeField, BoxGroup("Rotation"), HorizontalGroup("Rotation/rotationX"), HideLabel] private bool useRotationX;
        [SerializeField, HorizontalGroup("Rotation/rotationX"), InlineButton("ResetRotationX", "Reset"), LabelText("rotationX")] private Vector2 rotationX;
        [SerializeField, HorizontalGroup("Rotation/rotationY"), HideLabel] private bool useRotationY;
        [SerializeField, HorizontalGroup("Rotation/rotationY"), InlineButton("ResetRotationY", "Reset"), LabelText("rotationY")] private Vector2 rotationY;
        [SerializeField, HorizontalGroup("Rotation/rotationZ"), HideLabel] private bool useRotationZ;
        [SerializeField, HorizontalGroup("Rotation/rotationZ"), InlineButton("ResetRotationZ", "Reset"), LabelText("rotationZ")] private Vector2 rotationZ;

        [SerializeField, BoxGroup("Scale"), HorizontalGroup("Scale/scaleX"), HideLabel] private bool useScaleX;
        [SerializeField, HorizontalGroup("Scale/scaleX"), InlineButton("ResetScaleX", "Reset"), LabelText("scaleX")] private Vector2 scaleX;
        [SerializeField, HorizontalGroup("Scale/scaleY"), HideLabel] private bool useScaleY;
        [SerializeField, HorizontalGroup("Scale/scaleY"), InlineButton("ResetScaleY", "Reset"), LabelText("scaleY")] private Vector2 scaleY;
        [SerializeField, HorizontalGroup("Scale/scaleZ"), HideLabel] private bool useScaleZ;
        [SerializeField, HorizontalGroup("Scale/scaleZ"), InlineButton("ResetScaleZ", "Reset"), LabelText("scaleZ")] private Vector2 scaleZ;

        /// <summary>
        /// Hold the transform captured by the last Record call. ResetDefault restores these values.
        /// </summary>
        private Vector3 defaultPosition;
        private Quaternion defaultRotation;
        private Vector3 defaultScale;

        protected override void Awake()
        {
            base.Awake();

            Record();
            Apply();
        }

        private void OnEnable()
        {
            Apply();
        }

        [Button("적용하기", ButtonSizes.Large), ButtonGroup("EditorTest")]
        public void Apply()
        {
            Vector3 tempPosition = transform.localPosition;
            tempPosition.x = GetValue(usePositionX, positionX, tempPosition.x);
            tempPosition.y = GetValue(usePositionY, positionY, tempPosition.y);
            tempPosition.z = GetValue(usePositionZ, positionZ, tempPosition.z);
            transform.localPosition = tempPosition;

            // Rotation is edited through Euler angles read back from the quaternion, so axes that
            // are not randomized keep the angle Unity reports in the 0 to 360 range; an authored
            // -30 becomes 330, which is the same orientation.
            Vector3 tempRotation = transform.localRotation.eulerAngles;
            tempRotation.x = GetValue(useRotationX, rotationX, tempRotation.x);
            tempRotation.y = GetValue(useRotationY, rotationY, tempRotation.y);
            tempRotation.z = GetValue(useRotationZ, rotationZ, tempRotation.z);
            transform.localRotation = Quaternion.Euler(tempRotation);

            Vector3 tempScale = transform.localScale;
            tempScale.x = GetValue(useScaleX, scaleX, tempScale.x);
            tempScale.y = GetValue(useScaleY, scaleY, tempScale.y);
            tempScale.z = GetValue(useScaleZ, scaleZ, tempScale.z);
            transform.localScale = tempScale;
        }

        [Button("되돌리기", ButtonSizes.Large), ButtonGroup("EditorTest")]
        public void ResetDefault()
        {
            transform.localPosition = defaultPosition;
            transform.localRotation = defaultRotation;
            transform.localScale    = defaultScale;
        }

        float GetValue(bool use, Vector2 range, float value)
        {
            // A range whose ends are equal, such as one set by the Reset buttons, always returns
            // that single value.
            return use ? Random.Range(range.x, range.y) : value;
        }

        [Button("기록하기", ButtonSizes.Large), ButtonGroup("EditorTest")]
        void Record()
        {
            defaultPosition   = this.transform.localPosition;
            defaultRotation   = this.transform.localRotation;
            defaultScale      = this.transform.localScale;
        }

        void ResetPositionX()
        {
            // Setting both ends to the current value means that turning the flag on keeps the axis
            // where it is until the range is widened.
            positionX = new Vector2(transform.localPosition.x, transform.localPosition.x);
        }

        void ResetPositionY()
        {
            positionY = new Vector2(transform.localPosition.y, transform.localPosition.y);
        }

        void ResetPositionZ()
        {
            positionZ = new Vector2(transform.localPosition.z, transform.localPosition.z);
        }

        void ResetRotationX()
        {
            // This reads the same 0 to 360 Euler form that Apply uses, so the collapsed range
            // reproduces the current angle.
            rotationX = new Vector2(transform.localEulerAngles.x, transform.localEulerAngles.x);
        }

        void ResetRotationY()
        {
            rotationY = new Vector2(transform.localEulerAngles.y, transform.localEulerAngles.y);
        }

        void ResetRotationZ()
        {
            rotationZ = new Vector2(transform.localEulerAngles.z, transform.localEulerAngles.z);
        }

        void ResetScaleX()
        {
            scaleX = new Vector2(transform.localScale.x, transform.localScale.x);
        }
        void ResetScaleY()
        {
            scaleY = new Vector2(transform.localScale.y, transform.localScale.y);
        }

        void ResetScaleZ()
        {
            scaleZ = new Vector2(transform.localScale.z, transform.localScale.z);
        }
    }
}
