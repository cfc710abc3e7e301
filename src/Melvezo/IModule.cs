namespace Melvezo
{
    /// <summary>
    /// 모듈은 각 모듈간의 초기화등을 순차적으로 조절하기 위한 것이며, 
    /// 게임의 각 기능은 모듈별로 나뉘어져 캡슐화됩니다.
    /// 초기화/종료와 더불어, 매 프레임 Update 외에도 FixedUpdate, 
    /// LastUpdate 가 있습니다.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// ModuleMgr 에서 모듈을 처음 등록했을 때 호출됩니다.
        /// </summary>
        void OnRegistered();

        /// <summary>
        /// ModuleMgr 에서 모듈을 제거할 때 호출됩니다.
        /// </summary>
        void OnUnregistering();

        /// <summary>
        /// 매 프레임 Update 때 호출됩니다.
        /// </summary>
        void Update();

        /// <summary>
        /// 물리 연산 주기인 FixedUpdate 때 호출됩니다.
        /// </summary>
        void FixedUpdate();

        /// <summary>
        /// 매 프레임 Update 가 끝난 후에 호출됩니다.
        /// Late Update 와는 다릅니다.
        /// </summary>
        void LastUpdate();
    }
}
