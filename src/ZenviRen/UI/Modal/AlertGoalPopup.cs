/*
 * Announces a cleared goal and offers a button to jump to it. Initialize stores the goal data,
 * fills the comment and opens the popup; each open schedules a ClosePopup message three seconds
 * later, and its handler closes the popup. Open and close switch selector states inside DOTween
 * sequences. The static IsShow flag is raised in Initialize and lowered only when the object is
 * destroyed.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
  public class AlertGoalPopup : BasePopup
  {
    public static bool IsShow { get; private set; }
    
    [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
    [SceneObject("./")] private StateSelector_V3 selector;
    [SceneObject("./Text_Comment")] private Text commentText;
    [SceneObject("./Button_Move")] private Button moveButton;

    private ClearGoalData clearGoalData;

    protected override void Awake()
    {
      base.Awake();
      bgTrigger.SetActive(false);
      moveButton.onClick.AddListener(OnClickMoveButton);
      OnOpen = () =>
      {
        new ClosePopup().DelayedDispatch(3f);
      };
      IsSytemPopup = true;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      IsShow = false;
    }

    public void Initialize(ClearGoalData clearGoalData)
    {
      IsShow = true;
      this.clearGoalData = clearGoalData;
      commentText.CheckDefaultFont().text = clearGoalData.Comment;
      Open();
    }

    public override Tween GetOpenSequence()
    {
      var sequence = DOTween.Sequence();

      sequence.AppendCallbackFix(() =>
      {
        selector.Set("ShowAlert");
      });

      return sequence;
    }

    public override Tween GetCloseSequence()
    {
      // Returns no sequence once the GameObject is gone.
      if (gameObject == null)
        return null;

      var sequence = DOTween.Sequence();

      // A near-zero dummy tween comes first so the hide state is set from a callback after the
      // sequence starts, and the half-second tween joined afterwards gives the sequence time for
      // the hide state to play.
      sequence.Append(DOTween.To(() => 0f, (v) => { }, 0f, .0001f));
      sequence.AppendCallbackFix(() =>
      {
        selector.Set("HideAlert");
      });
      sequence.Join(DOTween.To(() => 0f, (v) => { }, 0f, .5f));
      
      return sequence;
    }

    public class ClosePopup : MessageBase { }

    /// <summary>
    /// Any ClosePopup received closes the popup, including the delayed one sent on open.
    /// </summary>
    [Handler]
    void OnHandle(ClosePopup msg)
    {
      Close();
    }

    void OnClickMoveButton()
    {
      // 튜토리얼에서는 버튼 비활성화
      var tutorialModule = GameSystem.FindModule<TutorialModule>();
      if(tutorialModule != null && tutorialModule.IsPlaying)
      { 
        return;
      }

      var moveState = clearGoalData.Move;
      if (moveState == MVStateModule.State.MainMenu)
      {
        // 메인메뉴의 경우 윈도우들을 닫아서 이동해야 함
        new MVStateModule.ClearHistory {IsForce = true}.Dispatch();
      }

      // 버튼 보이스
      SoundModule.PlayUISound(UISound.Confirm, moveButton.gameObject);
      
      // 이동
      new MoveToGoal { ClearGoalData = clearGoalData }.Dispatch();
      // Further taps do not dispatch MoveToGoal again.
      moveButton.interactable = false;
    }

    public class MoveToGoal : MessageBase
    {
      public ClearGoalData ClearGoalData;
    }
  }
}
