using System.Collections;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// 지정된 WWW 처리가 끝날 때까지 기다리는 IEnumerator.
    /// <para>yield return StartCoroutine(new WaitForWWW(www));</para>
    /// <para>위와 같은 형태로 사용한다.</para>
    /// </summary>
    public
    class WaitForWWW : IEnumerator
    {
        WWW www;

        public
        WaitForWWW(WWW www_)
        {
            www = www_;
        }

        #	region	yield interface

        public
            bool
        MoveNext()
        {
            // Yields every frame until the request reports done. The result or error is read from
            // the WWW afterwards.
            return !www.isDone;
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
