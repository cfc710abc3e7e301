/*
 * An immutable pairing of a duel action with a float score.
 */
namespace EvtaRel.Duel.AI {
  using EvtaRel.Duel.Action;

  /// <summary>
  /// アクションと点数を組にしたクラス
  /// </summary>
  public class AIActionScorePair {
    public readonly IDuelAction Action;

    public readonly float Score;

    public AIActionScorePair(IDuelAction action, float score) {
      Action = action;
      Score = score;
    }
  }
}
