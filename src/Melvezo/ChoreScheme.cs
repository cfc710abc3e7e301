namespace Melvezo
{
    /// <summary>
    /// Instructions a coroutine yields to say when it resumes. Exit ends it, while Exitable only
    /// hands control back.
    /// </summary>
    public enum ChoreInstructionType
    {
        /// <summary>
        /// Update 가 불릴 때 까지 코루틴 실행을 블록합니다.
        /// </summary>
        WaitForUpdate,
        /// <summary>
        /// FixedUpdate 가 불릴 때 까지 코루틴 실행을 
        /// 블록합니다.
        /// </summary>
        WaitForFixedUpdate,
        /// <summary>
        /// Rendering 이 끝날 때 까지 코루틴 실행을 
        /// 블록합니다.
        /// </summary>
        WaitForOnDisplaying,
        /// <summary>
        /// 주어진 시간(초) 만큼 코루틴 실행을 지연시킵니다.
        /// </summary>
        WaitForSeconds,
        /// <summary>
        /// 곧바로 코루틴을 종료합니다.
        /// </summary>
        Exit,
        /// <summary>
        /// 코루틴 컨트롤을 일시적으로 돌려줍니다.
        /// </summary>
        Exitable,
    }

    /// <summary>
    /// How coroutines keep their handlers. Managed variants group coroutines under one Entity, and
    /// Reboot variants survive completion.
    /// </summary>
    public enum ChoreScheme
    {
        /// <summary>
        /// 코루틴당 핸들러를 1개씩만 가집니다.
        /// </summary>
        Single,
        /// <summary>
        /// 지정된 Entity 에 등록된 코루틴을 일괄적으로
        /// 관리합니다.
        /// </summary>
        SingleManaged,
        /// <summary>
        /// 코루틴당 핸들러를 1개씩만 가지며, 실행이 끝난
        /// 이후에도 코루틴 자신을 유지시킵니다.
        /// 재실행할 때에는 State 를 Begin 으로 설정해줍니다.
        /// </summary>
        SingleReboot,
        /// <summary>
        /// 지정된 Entity 에 등록된 SingleReboot 타입의 코루틴을
        /// 일괄적으로 관리합니다.
        /// </summary>
        SingleRebootManaged,
        /// <summary>
        /// 하나의 코루틴에 여러개의 핸들러를 가질 수 있습니다.
        /// </summary>
        Multiple,
        /// <summary>
        /// 하나의 코루틴에 여러개의 핸들러를 가질수 있으며, 
        /// 지정된 Entity 에 등록된 코루틴을 일괄적으로 
        /// 관리합니다.
        /// </summary>
        MultipleManaged,
        /// <summary>
        /// 토스적인 스타일로 구현되는 코루틴. Yield 명령에 의한
        /// Suspend/Resume 이 스레드 단위로 이루어집니다.
        /// 코루틴에 Unity 의 모든 메소드를 호출할 수 있습니다.
        /// </summary>
        Thread,

        /// <summary>
        /// Default shares its value with MultipleManaged, so a switch cannot list both as cases.
        /// </summary>
        Default = MultipleManaged,
    }
}
