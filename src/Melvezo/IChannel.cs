using System;

namespace Melvezo
{
    /// <summary>
    /// Received is a settable delegate. Assigning it replaces the handler, and += adds one.
    /// </summary>
    public interface IChannel
    {
        string Name { get; }
        bool IsConnected { get; }

        /// <summary>
        /// 메시지를 전송합니다.
        /// </summary>
        /// <param name="packet">Packet</param>
        /// <returns>성공 여부</returns>
        bool Send(Packet packet);

        /// <summary>
        /// 채널이 메시지를 받았을 때 호출되는 대리자입니다.
        /// </summary>
        Action<Packet> Received { set; get; }

        /// <summary>
        /// 채널을 닫습니다.
        /// </summary>
        /// <param name="gracefully">정상 종료 여부</param>
        void Close(bool gracefully = true);

        /// <summary>
        /// Tells the owner whether this channel needs its Update called.
        /// </summary>
        bool UpdateRequired { get; }
        void Update();
    }
}
