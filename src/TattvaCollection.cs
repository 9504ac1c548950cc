/*
 * Provides two collection helpers. HashedCollection keeps a dictionary for lookup by key and a
 * parallel list that sets the order for enumeration, ToArray and sorting, so every change must
 * touch both. SetManager groups items by their Set name and sends items with a null name to a
 * default group.
 */
using System;
using System.Collections.Generic;

namespace tattva2 {
	[Serializable]
	public class HashedCollection<X, Y> : iHashedCollection<X, Y> {
		private Dictionary<X, Y> dic = new Dictionary<X, Y>();
		private List<Y> lst = new List<Y>();

		public Y this[X pKey] {
			get { return dic[pKey]; }
			// Replacing an existing key puts the new value at the old value's list position, so
			// the order is kept. IndexOf finds the first equal entry, so when values are equal,
			// that earliest entry is the one replaced.
			set {
				if(dic.ContainsKey(pKey)) {
					Y lOld = dic[pKey];
					int lIdx = lst.IndexOf(lOld);
					lst.RemoveAt(lIdx); lst.Insert(lIdx, value);
					dic[pKey] = value;
				} else { dic[pKey] = value; lst.Add(value); }
			}
		}
		public bool TryGetValue(X pKey, out Y pValue) { return dic.TryGetValue(pKey, out pValue); }
		public void Remove(X pKey) { lst.Remove(dic[pKey]); dic.Remove(pKey); }
		/// <summary>
		/// Sorting reorders only the list, so enumeration and ToArray change but lookup by key does
		/// not.
		/// </summary>
		public void Sort() { lst.Sort(); }
		public void Sort(Comparison<Y> pCompare) { lst.Sort(pCompare); }
		public Y[] ToArray() { return lst.ToArray(); }
		public void Clear() { dic.Clear(); lst.Clear(); }
		public IEnumerator<Y> GetEnumerator() { return lst.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return lst.GetEnumerator(); }
	}

	internal class SetManager<T> where T : iSet {
		private static Type sType = typeof(T);
		List<T> mDefaultSet = new List<T>();
		Dictionary<String, List<T>> mOtherSets = new Dictionary<String, List<T>>();

		public void classify(T[] pItems) {
			foreach(T c in pItems) {
				if(c != null) {
					String lSetName = c.Set;
					List<T> lSetT = null;
					if(lSetName == null) {
						lSetT = mDefaultSet;
					} else {
						if(!mOtherSets.TryGetValue(lSetName, out lSetT)) {
							lSetT = new List<T>();
							mOtherSets[lSetName] = lSetT;
						}
					}
					lSetT.Add(c);
				}
			}
		}

		public T[] this[String lSetName] {
			get {
				List<T> lSetT = null;
				if(lSetName == null) {
					lSetT = mDefaultSet;
				} else {
					mOtherSets.TryGetValue(lSetName, out lSetT);
				}
				return lSetT == null ? new T[0] : lSetT.ToArray();
			}
		}

		/// <summary>
		/// The default set is left out while it is empty. A named set exists only after an item has
		/// been added to it.
		/// </summary>
		public List<T>[] AllSets {
			get {
				List<List<T>> lR = new List<List<T>>();
				if(mDefaultSet.Count > 0) {
					lR.Add(mDefaultSet);
				}
				lR.AddRange(mOtherSets.Values);

				return lR.ToArray();
			}
		}
	}
}
