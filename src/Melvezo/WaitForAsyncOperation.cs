using System.Collections;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 지정된 WaitForAsyncOperation 처리가 끝날 때까지 기다리는 IEnumerator.
    /// <para>yield return StartCoroutine(new IWaitForAsyncOperation(operation));</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    public
    class WaitForAsyncOperation : IEnumerator
    {
        AsyncOperation operation;

        public
        WaitForAsyncOperation(AsyncOperation operation_)
        {
            operation = operation_;
        }

        #	region	yield interface

        public
            bool
        MoveNext()
        {
            // Yields every frame until Unity marks the operation done. Progress and result are
            // read from the operation afterwards.
            return !operation.isDone;
        }

        public
            void
        Reset()
        {
        }

        public
            object
        Current
        {
            get { return null; }
        }

        #	endregion	// yield interface
    }
}
