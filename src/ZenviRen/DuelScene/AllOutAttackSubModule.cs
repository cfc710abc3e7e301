/*
 * Base for objects that join the GameSystem through RegisterSelf and leave it through
 * UnregisterSelf. Each call is guarded by an initialization check and a flag, so repeated calls do
 * nothing.
 */
using Melvezo;

namespace ZenviRen.DuelScene
{
    // 모듈에 붙어 사용되어야 하는 서브 모듈 (등록 해제가 모듈 생명주기에 영향을 받아야 함)
    public class AllOutAttackSubModule
    {
        [Injection]
        protected AllOutAttackOptionModule optionModule = null;

        private bool isRegistered = false;

        public AllOutAttackSubModule()
        { }

        public void RegisterSelf()
        {
            if (GameSystem.IsInitialized == true && isRegistered == false)
            {
                GameSystem.RegisterObject(this);
                OnRegistered();
                isRegistered = true;
            }
        }

        public void UnregisterSelf()
        {
            if (GameSystem.IsInitialized == true && isRegistered == true)
            {
                // The hook runs before unregistering, so subclasses can clean up while still
                // registered.
                OnUnregistering();
                GameSystem.UnregisterObject(this);
                isRegistered = false;
            }
        }

        protected virtual void OnRegistered() { }
        protected virtual void OnUnregistering() { }
    }
}
