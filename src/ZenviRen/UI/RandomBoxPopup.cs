/*
 * Plays a reward box opening animation. On Awake it records the confirm button's resting Y, resets
 * the view for the configured rarity and activates the popup. Opening through the hit box or the
 * plain button lays numReward slot instances out in one or two rows with a DOTween sequence. It
 * then slides the confirm button up, and that button hides the popup. Tweens are registered in
 * ActiveTweenPool under this object's and the confirm button's hash codes, so InitView can kill
 * any left over from an earlier opening.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    partial class RandomBoxPopup : MVUIPartBehaviour
    {
        public enum RandomBoxRarity
        {
            Single,
            Common,
            Uncommon,
            Rare,
        }
        
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;

        [SceneObject("./RewardsCardListContainer")]
        private Transform cardListContainer;

        [SceneObject("./Button")]
        private Button button;

        [SceneObject("./RewardsBox/HitBox")]
        private Button hitBox;

        [SceneObject("./RewardsBox")]
        private StatusSelector boxStatusSelector;
        
        [SceneObject("./RewardsBox/Single")]
        private PlayableDirector director_single;
        
        [SceneObject("./RewardsBox/Uncommon")]
        private PlayableDirector director_uncommon;
        
        [SerializeField] private int numReward = 7;
        [SerializeField] private int colDistance = 136;
        [SerializeField] private int rowDistance = 235;

        [Title("Tween")]
        [SerializeField] private float tweenDuration = 0.45f;
        [SerializeField] private float tweenDelay = 0.1f;
        [SerializeField] private Ease tweenEase = Ease.OutBack;
        [SerializeField] private float startScale = 0.7f;
        [Title("Rewards")]
        [SerializeField] private RandomBoxRarity rarity;
        
        private bool isPlayedDirector;
        private float confirmButtonDefaultY;
        private PlayableDirector currentDirector;
        
        protected override void Awake()
        {
            base.Awake();

            // Captured before anything moves the button, because ShowCards puts it at Y -350 and
            // tweens it back to this value.
            confirmButtonDefaultY = confirmButton.transform.localPosition.y;
            
            Init();
            Show();
        }

        [UnityHandler]
        private void Update()
        {
            // The flag is cleared before ShowCards, so a director that stays paused does not
            // trigger the layout again on the next frame.
            if(isPlayedDirector && currentDirector.state == PlayState.Paused)
            {
                isPlayedDirector = false;
                ShowCards();
            }
        }
        
        [Handler("FinishedTimeline")]
        private void Handler(OnGraphStartMessage msg)
        {
            // Pausing here produces the Paused state that Update watches for.
            currentDirector.Pause();
        }

        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        public void Init()
        {
            Debug.Log("### Init");
            
            // InitView runs before InitEvent, and the object ends up inactive; Awake calls Show
            // right after to reactivate it.
            InitView();
            InitEvent();
            
            gameObject.SetActive(false);
        }

        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        public void Show()
        {
            Debug.Log("### Show");

            gameObject.SetActive(true);
        }

        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        public void Hide()
        {
            Debug.Log("### Hide");

            gameObject.SetActive(false);
        }

        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        private void InitView()
        {
            // These keys match the Add calls in ShowCards, so a sequence or confirm tween still
            // running from a previous opening is stopped before the view is reset.
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            ActiveTweenPool.Instance.Kill(confirmButton.GetHashCode(), false);
            
            isPlayedDirector = false;
            hitBox.interactable = true;
            
            // Slots created by an earlier ShowCards are removed, so a second opening does not
            // stack new slots on top of the old ones.
            cardListContainer.ClearChildren();
            confirmButton.SetActive(false);
            
            director_single.Stop();
            director_single.gameObject.SetActive(false);
            
            director_uncommon.Stop();
            director_uncommon.gameObject.SetActive(false);
            
            // Both directors were just stopped and hidden, so only the one chosen here is active.
            // Single, Common and Rare all use the single director with "InitSingle"; only Uncommon
            // uses its own director and state.
            switch (rarity)
            {
                case RandomBoxRarity.Single:
                    boxStatusSelector.Set("InitSingle");
                    currentDirector = director_single;
                    currentDirector.gameObject.SetActive(true);
                    break;
                case RandomBoxRarity.Common:
                    boxStatusSelector.Set("InitSingle");
                    currentDirector = director_single;
                    currentDirector.gameObject.SetActive(true);
                    break;
                case RandomBoxRarity.Uncommon:
                    boxStatusSelector.Set("InitUncommon");
                    currentDirector = director_uncommon;
                    currentDirector.gameObject.SetActive(true);
                    break;
                case RandomBoxRarity.Rare:
                    boxStatusSelector.Set("InitSingle");
                    currentDirector = director_single;
                    currentDirector.gameObject.SetActive(true);
                    break;
            }
        }

        private void InitEvent()
        {
            // Listeners are cleared first so that calling Init again does not register a second
            // OpenBox or Hide on the same click.
            confirmButton.onClick.RemoveAllListeners();
            hitBox.onClick.RemoveAllListeners();
            button.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() =>
            {
                Hide();
            });

            hitBox.onClick.AddListener(() =>
            {
                OpenBox();
            });

            button.onClick.AddListener(() =>
            {
                OpenBox();
            });
        }

        private void OpenBox()
        {
            Debug.Log("### Open");
            
            // hitBox.interactable serves as an open-once guard for both the hit box and the plain
            // button; InitView sets it back to true.
            if (!hitBox.interactable)
                return;
            hitBox.interactable = false;
            
            ShowCards();
        }

        [Button(ButtonSizes.Large)]
        [DisableInEditorMode]
        private void ShowCards()
        {
            Debug.Log("### ShowCards");

            Sequence seq = DOTween.Sequence();

            // numRow is the number of slots in the first row. With numReward 7: numCol 2, numRow
            // ceil(7/2)=4, colY 117.5, colX (4-1)*136*-0.5=-204. Slots 0-3 get x -204, -68, 68,
            // 204 at y 117.5. At i=3, after x is taken, colX becomes (7-4-1)*136*-0.5=-136, so
            // slots 4-6 (i%4 = 0..2) get x -136, 0, 136 at y -117.5. With four or fewer slots
            // there is one row at y 0.
            int numCol = numReward <= 4 ? 1 : 2;
            int numRow = Mathf.CeilToInt((float)numReward / numCol);
            float colY = numReward <= 4 ? 0 : rowDistance * 0.5f;
            float colX = (numRow - 1) * colDistance * -0.5f;
            for (int i = 0; i < numReward; i++)
            {
                float x = (i % numRow) * colDistance + colX;
                float y = i < numRow ? colY : colY - rowDistance;

                if (i + 1 >= numRow)
                    colX = (numReward - numRow - 1) * colDistance * -0.5f; 
                
                // Every slot starts at (0,-364) at startScale. Join makes all slot tweens run
                // together; the scale waits tweenDelay, and the move uses tweenEase.
                var instance = UnityEngine.Object.Instantiate(rewardsSlotPrefab, cardListContainer);
                instance.transform.localScale = new Vector3(startScale, startScale, 1);
                instance.transform.localPosition = new Vector3(0, -364);

                seq.Join(instance.transform.DOScale(Vector3.one, tweenDuration).SetDelay(tweenDelay));
                seq.Join(instance.transform.DOLocalMove(new Vector3(x, y), tweenDuration).SetEase(tweenEase));
            }

            // Appended after the joined slot tweens, so the confirm button only rises once the
            // cards are laid out, and then slides from -350 back to its recorded resting Y.
            seq.AppendDelayedCallback(0.3f, () =>
            {
                confirmButton.SetActive(true);
                confirmButton.transform.localPosition = new Vector3(0, -350);
                var confirmTween = confirmButton.transform.DOLocalMoveY(confirmButtonDefaultY, 0.5f).SetEase(Ease.OutBack);
                ActiveTweenPool.Instance.Add(confirmButton.GetHashCode(), confirmTween);
            });

            seq.Play();
            // Stored under this object's hash code so that InitView's Kill can stop the sequence
            // on the next reset.
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }
    }
}
