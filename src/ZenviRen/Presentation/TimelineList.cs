/*
 * Keeps values in a linked list sorted ascending by a float time, with removal by node so callers
 * can walk from First and drop due entries as they go.
 */
using System.Collections.Generic;

namespace ZenviRen.Presentation{
	public class TimelineList<T> : IEnumerable<KeyValuePair<float, T>>{
		readonly LinkedList<KeyValuePair<float, T>> values = new LinkedList<KeyValuePair<float, T>>();
		
		public TimelineList(){}

		public void Clear(){
			this.values.Clear();
		}

		/// <summary>
		/// Inserts before the first strictly later time, so equal times keep insertion order:
		/// adding 2 to 1, 2, 3 places it after the existing 2. Cost grows with list length.
		/// </summary>
		public void Add(float seconds, T value){
			for(var it = this.values.First; it != null; it = it.Next){
				if(it.Value.Key > seconds){
					this.values.AddBefore(it, new KeyValuePair<float, T>(seconds, value));
					return;
				}
			}

			this.values.AddLast(new KeyValuePair<float, T>(seconds, value));
		}

		public void Remove(LinkedListNode<KeyValuePair<float, T>> node){
			this.values.Remove(node);
		}

		public LinkedListNode<KeyValuePair<float, T>> First => this.values.First;
		public LinkedListNode<KeyValuePair<float, T>> Last => this.values.Last;

		public IEnumerator<KeyValuePair<float, T>> GetEnumerator() {
			for (var it = this.values.First; it != null; it = it.Next) {
				yield return it.Value;
			}

			yield break;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		public int Count => this.values.Count;
	}

}
