using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityEngine.Assertions;
using ZenviRen.Data;
using UnityEngine.SceneManagement;

namespace IxmeZa
{
    public static partial class BundleResources
    {
        /// <summary>
        ///   <para>Loads an asset stored at path in a Resources folder.</para>
        /// </summary>
        /// <param name="assetPath">Path of the resource to load. If nothing is found a null reference is returned.</param>
        /// <returns>Null if the types don't match or no resource can be load from the path.</returns>
        public static IEnumerator<ChoreReturn<T>> LoadAsync<T>(string assetPath) where T : UnityEngine.Object
        {
            // A null or empty path fails this assertion.
            Assert.IsFalse(string.IsNullOrEmpty(assetPath));
            // Component types are resolved by loading the GameObject at the path and taking T from
            // it with GetComponent. If nothing loads, no component result is yielded before the
            // final null.
            if (typeof(T).IsSubclassOf(typeof(Component)))
            {
                var node = WaitFor.Return(LoadAsyncInternal<GameObject>(assetPath));
                yield return (ChoreReturn<T>)ChoreReturn.Control(node);
                if(node.Value != null)
                    yield return ChoreReturn.Return(node.Value.GetComponent<T>());
            }
            else
            {
               var node = WaitFor.Return(LoadAsyncInternal<T>(assetPath));
                
                yield return (ChoreReturn<T>)ChoreReturn.Control(node);
                yield return ChoreReturn.Return(node.Value);
            }
            yield return ChoreReturn.Return<T>(null);
        }

        /// <summary>
        /// The bundle resources of this build are the ones under Resources. As in LoadAsync, a
        /// component type is taken from the GameObject at the path.
        /// </summary>
        public static T Load<T>(string assetPath) where T : UnityEngine.Object
        {
            if (typeof(T).IsSubclassOf(typeof(Component)))
            {
                var node = Resources.Load<GameObject>(assetPath);
                return node != null ? node.GetComponent(typeof(T)) as T : null;
            }
            return Resources.Load<T>(assetPath);
        }

        /// <summary>
        /// Loads into field only while it holds nothing, and returns what it holds.
        /// </summary>
        public static T LoadIfNull<T>(ref T field, string assetPath) where T : UnityEngine.Object
        {
            if (field == null)
                field = Load<T>(assetPath);
            return field;
        }

        static IEnumerator<ChoreReturn<T>> LoadAsyncInternal<T>(string assetPath) where T : UnityEngine.Object
        {
            var request = Resources.LoadAsync<T>(assetPath);
            yield return ChoreReturn.Control(WaitFor.Async(request));
            yield return ChoreReturn.Return(request.asset as T);
        }
    }    
}
