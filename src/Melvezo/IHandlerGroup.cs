using System;
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Handlers for one Type. Each registered filter keeps its own handler list beside the group's
    /// full list.
    /// </summary>
    public interface IHandlerGroup
    {
        Type Type { get; }
        List<object> Filters { get; }

        void Setup(HandlerPool pool);

        /// <summary>
        /// The returned HandleResult is what ForwardIfNotHandled checks. Handled stops forwarding
        /// under that policy.
        /// </summary>
        HandleResult Handle(object receiver, MessageCore msg);

        /// <summary>
        /// 대리자와 필터, 기술자에 일치하는 핸들러를 그룹에 등록합니다.
        /// 대리자로부터 HandlerBase 파생 클래스를 만들어, Handlers 에 추가합니다.
        /// 그런 다음 해당 필터가 등록되어 있으면, 해당 필터의 핸들러 리스트에 생성된 핸들러를 추가합니다.
        /// </summary>
        /// <param name="dg"></param>
        /// <param name="filter"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        bool Register(Delegate dg, object filter, HandlerDesc desc);

        /// <summary>
        /// 대리자와 필터, 기술자에 일치하는 핸들러를 가지고 있는지 확인합니다.
        /// </summary>
        /// <param name="dg"></param>
        /// <param name="filter"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        bool IsRegistered(Delegate dg, object filter, HandlerDesc desc);

        /// <summary>
        /// 대리자와 필터, 기술자에 일치하는 핸들러를 그룹에서 제거합니다.
        /// 핸들러가 등록될 때 대리자로부터 HandlerBase 파생 클래스를 만들어 핸들러에 추가하고,
        /// 해당 필터가 등록되어 있으면 해당 필터의 핸들러 리스트에 생성된 핸들러를 추가하지만
        /// 제거될 때 대리자의 Equals 는 제대로 동작하지 않으므로 직접 찾아서 제거해야 합니다.
        /// </summary>
        /// <param name="dgInfo"></param>
        /// <param name="filter"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        bool Unregister(DelegateInfo dgInfo, object filter, HandlerDesc desc);

        /// <summary>
        /// Removes every handler registered under one filter in a single call.
        /// </summary>
        bool UnregisterAllByFilter(object filter);

        List<HandlerBase> GetHandlerList(object filter);
    }
}
