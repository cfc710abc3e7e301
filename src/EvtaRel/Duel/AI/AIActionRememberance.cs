/*
 * Keeps a short, bounded history of the AI-usable actions a player took, so that candidate actions
 * can be checked against it. EnqueueAction ignores any action that is not an IDuelAIUsableAction,
 * appends the rest, and evicts the oldest entry once the queue grows past the cap. ContainsAction
 * compares a candidate with each remembered entry through IsSameAction. Clone goes through the
 * copy constructor, so the copy's queue comes from CopyCollection.Copy.
 */
namespace EvtaRel.Duel.AI {
  using EvtaRel.Duel.Action;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Newtonsoft.Json;

  /// <summary>
  /// AIが直前のアクションを覚えておくのに使う
  /// </summary>
  public class AIActionRememberance : ICloneable {
    /// <summary>
    /// AIが直前のアクションを何個覚えるか
    /// </summary>
    private static int maxRememberanceCount = 2;

    /// <summary>
    /// 直前のアクション
    /// </summary>
    public Queue<IDuelAIUsableAction> Rememberance { get; private set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AIActionRememberance() {
      this.Rememberance = new Queue<IDuelAIUsableAction>();
    }

    public AIActionRememberance(AIActionRememberance aiActionRememberance) {
      this.Rememberance = CopyCollection.Copy(aiActionRememberance.Rememberance);
    }

    [JsonConstructor]
    public AIActionRememberance(Queue<IDuelAIUsableAction> rememberance) {
      // The JSON constructor stores the queue it is given by reference rather than copying it.
      Rememberance = rememberance;
    }

    /// <summary>
    /// 覚えるアクションを登録する
    /// </summary>
    /// <param name="action">The duel action</param>
    public void EnqueueAction(IDuelAction action) {
      IDuelAIUsableAction aiAction = action as IDuelAIUsableAction;
      if (aiAction != null) {
        Rememberance.Enqueue(aiAction);

        // Enqueuing first and then trimming keeps at most maxRememberanceCount entries: with the
        // cap of 2, remembering A, B and then C leaves B and C.
        if (Rememberance.Count > maxRememberanceCount) {
          Rememberance.Dequeue();
        }
      }
    }

    /// <summary>
    /// 登録されたアクションの中に同じアクションがあるかどうか
    /// </summary>
    /// <param name="action">比較するアクション</param>
    /// <returns>trueならば、登録されたアクションの中に入っている</returns>
    public bool ContainsAction(IDuelAction action) {
      IDuelAIUsableAction aiAction = action as IDuelAIUsableAction;
      return aiAction != null && Rememberance.Any((duelAction) => {
        return duelAction.IsSameAction(aiAction);
      });
    }

    /// <summary>
    /// Clone this instance.
    /// </summary>
    public virtual object Clone() {
      AIActionRememberance result = new AIActionRememberance(this);
      return result;
    }
  }
}
