using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// With PushFront and Pop a List works as a queue: new items go in at index 0 and Pop takes the
/// oldest from the back.
/// </summary>
public static class ListExtensions {

	/// <summary>
	/// Fisher-Yates shuffle in place, with UnityEngine.Random.
	/// </summary>
	public static void Shuffle<T>(this List<T> self) {
		for (int i = self.Count - 1; i > 0; i--) {
			self.SwapToBack(Random.Range(0, i + 1), i);
		}
	}

	/// <summary>
	/// Removes and returns the last item; the list must not be empty.
	/// </summary>
	public static T Pop<T>(this List<T> self) {
		T item = self[self.Count - 1];
		self.RemoveAt(self.Count - 1);
		return item;
	}

	public static void PushFront<T>(this List<T> self, T item) {
		self.Insert(0, item);
	}

	public static void AddUnique<T>(this List<T> self, T item) {
		if (!self.Contains(item)) {
			self.Add(item);
		}
	}

	/// <summary>
	/// Swaps the item at index with the one at back, by default the last item.
	/// </summary>
	public static void SwapToBack<T>(this List<T> self, int index, int back = -1) {
		if (back < 0) {
			back = self.Count - 1;
		}
		T item = self[index];
		self[index] = self[back];
		self[back] = item;
	}
}
