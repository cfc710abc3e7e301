/*
 * While a detail card is open, adds gyroscope parallax to its layers. The character, each fx image
 * and the background are shifted by scaled amounts, and the character also turns about Y. The Open
 * message finds those layers inside the card sprite, records their base offsets and holds the
 * gyroscope camera. Close drops the references and resumes the camera. The tilt logic mirrors
 * GyroscopeCamera but uses detail-specific limits, and it does not reset the accumulated rotation
 * between opens.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;

using static ZenviRen.Data.DB;
using static ZenviRen.GyroModule;

namespace ZenviRen.DuelScene
{
    partial class GyroscopeDetailCard : MonoBehaviour
    {
        #region Actions

        public partial class Open : MessageBase
        {
            /// <summary>
            /// Carries the card sprite whose child layers the handler will animate.
            /// </summary>
            public Open(GameObject cardSprite)
            {
                CardSprite = cardSprite;
            }
        }
        
        public class Close : MessageBase
        {
            public Close() { }
        }

        #endregion
        
        
        private void Awake()
        {
            isOpen = false;
            rotation = Quaternion.identity;
            GameSystem.RegisterObject(this);
            InitValues();
        }

        private void Update()
        {
            if (!isOpen)
                return;

            float deltaSpeed = speed*Time.deltaTime;
            
            // A fresh query is built every frame, unlike the camera, which reuses one.
            var query = new GyroQuery();
            query.Rotation = rotation;
            query.Speed = deltaSpeed;
            if (query.Query())
            {
                rotation = query.UpdatedRotation;
                //카메라 회전의 Z축 보정
                rotation *= new Quaternion(0, 0, -rotation.z, 1);
            }
            
            if (rotation != Quaternion.identity)
                UpdateByRotate();
            
            // dampFunc is built only once in InitValues, so if that query failed there is no
            // return toward rest.
            if (dampFunc != null)
                rotation = dampFunc(deltaSpeed, rotation);
        }

        /// <summary>
        /// Speed is shared with the camera; limits, return speeds and ratios use the detail-card
        /// variants.
        /// </summary>
        private void InitValues()
        {
            var gyroData = PresentationDataRepository.Data.Gyroscope;
            
            //디테일카드 자이로
            speed = gyroData.Speed;
            max = gyroData.DetailMax;
            hardMax = gyroData.DetailHardMax;
            overReturnSpd = gyroData.DetailOverMaxReturnSpeed;
            returnSpd = gyroData.DetailReturnSpeed;
            characterRatio = gyroData.CharacterRatio;
            backgroundRatio = gyroData.DetailBackgroundRatio;
            characterRotationRatio = gyroData.CharacterRotationRatio;
            xyRatio = gyroData.DetailXYRatio;

            var dampQuery = new DampFunctionQuery();
            dampQuery.HardMax = hardMax;
            dampQuery.Max = max;
            dampQuery.OverMaxReturnSpeed = overReturnSpd;
            dampQuery.ReturnSpeed = returnSpd;
            
            if (dampQuery.Query())
            {
                dampFunc = dampQuery.DampFunction;
            }
        }

        private void UpdateByRotate()
        {
            // Both x and y are negated here, whereas the camera negates only x.
            var q = new Quaternion(rotation.x*-1, rotation.y*-1, rotation.z, rotation.w);

            //카메라 이동벡터의 z의 절댓값이 항상 1이 되도록 보정    
            var originVec = -transform.forward;
            originVec /= -transform.forward.z;
            
            var moveVec = q * originVec;
            
            var transformVec = moveVec - originVec;
            
            // The y shift is scaled by xyRatio, so vertical parallax can be weaker or stronger
            // than horizontal.
            var characterOffsetVec = new Vector2(transformVec.x, transformVec.y*xyRatio);
            
            // Offsets are added to the bases captured at Open, so they do not drift. q is assigned
            // first so its y component can be read back and turned into a Y-only rotation of -y *
            // characterRotationRatio degrees.
            if (character != null)
            {
                //캐릭터 시차
                character.Offset = characterOffsetVec*characterRatio + characterOffset;
                //캐릭터 회전
                character.transform.localRotation = q;
                //캐릭터 Y축 회전에 대한 보정
                character.transform.localRotation = Quaternion.Euler(0, -character.transform.localRotation.y*characterRotationRatio, 0);
            }

            if (fxList != null)
            {
                // fxOffsets and fxDataList are parallel to fxList by index. Displacement is added
                // to 1, so 0 moves with the character and 0.5 moves 1.5 times as far.
                for (int i = 0; i < fxList.Count; i++)
                {
                    var tFx = fxList[i];
                    // Entries that are null are skipped, but their indices still line up with the
                    // parallel lists.
                    if (tFx == null)
                        continue;

                    Vector2 offset = fxOffsets[i];
                    var tData = fxDataList[i];

                    float displacement = tData.Displacement + 1;
                    
                    tFx.Offset = characterOffsetVec*characterRatio*displacement + offset; 
                }
            }
            
            if (background != null)
            {
                background.Offset = backgroundOffset + characterOffsetVec*backgroundRatio;
            }
        }

        [Handler]
        private void OnHandle(Open msg)
        {
            isOpen = true;
            cardSprite = msg.CardSprite;
            // The layer paths and the "FxRoot" name must exist in the card sprite. The base
            // offsets read here are what later parallax is added to.
            background = cardSprite.transform.FindChildByPath<RemapImage>("BackGroup/BG");
            character = cardSprite.transform.FindChildByPath<MaskedImage>("CharacterGroup/Character");
            fxList = cardSprite.transform.FindChildByName("FxRoot").FindChilds<MaskedImage>();
            fxDataList = new List<CardViewFx>();
            
            backgroundOffset = background.Offset;
            characterOffset = character.Offset;
            
            fxOffsets = new List<Vector2>();
            foreach (var fx in fxList)
            {
                fxOffsets.Add(fx.Offset);
                fxDataList.Add(fx.GetComponent<CardViewFx>());
            }
            
            // Pauses the camera's own gyroscope motion while the card reacts.
            var holdCall = new GyroscopeCamera.HoldCall();
            holdCall.Dispatch();
        }

        [Handler]
        private void OnHandle(Close msg)
        {
            // Layer offsets are not restored and the rotation is kept; Update stops touching the
            // layers because isOpen is false.
            isOpen = false;
            background = null;
            character = null;
            fxList = null;
            cardSprite = null;
            
            var resumeCall = new GyroscopeCamera.ResumeCall();
            resumeCall.Dispatch();
        }
    }
}
