using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// ILateDestroyed 관련 List를 유지하고 관리하는 역할.
    /// GameSystem에 종속적.
    /// </summary>
    public
	class LateDestroyer
	{
        /// <summary>
        /// Objects registered this frame go to curFrameList, then wait one frame in prevFrameList
        /// after a swap. OnLateDestroyed therefore runs on the second Update after Register.
        /// </summary>
        List<ILateDestroyed>    curFrameList = new List<ILateDestroyed>();
        List<ILateDestroyed>    prevFrameList = new List<ILateDestroyed>();

		/// <summary>
		/// 초기화 되었는지 돌려준다.
		/// </summary>
		public
		bool IsInitialized { get; private set; }

        /// <summary>
        /// LateDestroyer 초기화.
        /// </summary>
        public
			void
		Initialize()
		{
			if (IsInitialized)
				return;

            // Anything registered before Initialize is flushed at once, older list first.
            ProcessList(prevFrameList);
            ProcessList(curFrameList);
			IsInitialized = true;
		}

        /// <summary>
        /// LateDestroyer 정리.
        /// </summary>
        public
			void
		Cleanup()
		{
			if (!IsInitialized)
				return;

			IsInitialized = false;
		}

        /// <summary>
        /// LateDestroyer 업데이트.
        /// </summary>
		public
			void
		Update()
		{
			// Processing before the swap is what gives each object a full frame of delay.
			ProcessList(prevFrameList);
			Util.Swap(ref curFrameList, ref prevFrameList);
		}

        /// <summary>
        /// LateDestroyer가 제거를 확인할 대상을 등록하는 핸들러.
        /// </summary>
        public
			void
		Register(ILateDestroyed obj)
		{
            curFrameList.Add(obj);
		}

        void ProcessList(List<ILateDestroyed> list)
        {
            foreach (var obj in list)
            {
                obj.OnLateDestroyed();
            }
            list.Clear();
        }
    }
}
