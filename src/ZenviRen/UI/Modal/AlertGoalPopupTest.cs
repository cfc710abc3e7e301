/*
 * Inspector button that dispatches a ClearGoal named Test with the comment and move target entered
 * on the component.
 */
using ZenviRen.UI.Modal;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.Modal
{
  public class AlertGoalPopupTest : MVUIPartBehaviour
  {
    public string Comment;
    public MVStateModule.State Move;

    [Button]
    void ClearGoal()
    {
      new AlertGoalModule.ClearGoal()
      {
        Name = "Test",
        Comment = Comment,
        Move = Move
      }.Dispatch();
    }
  }
}
