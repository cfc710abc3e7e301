namespace Melvezo
{
    public enum ForwardPolicy
    {
        /// <summary>
        /// 핸들러 처리 결과와 관계없이 항상 다음 핸들러로 메시지를 전송합니다.
        /// </summary>
        AlwaysForward,
        /// <summary>
        /// 핸들된 핸들러 처리 결과가 HandleResult.Handled 이면 메시지 전송을 
        /// 중지합니다.
        /// </summary>
        ForwardIfNotHandled,
        /// <summary>
        /// Alias of AlwaysForward. Both are 0, so an unset policy forwards every message.
        /// </summary>
        Default = AlwaysForward
    }
}
