/*
 * Inserts an item into an already ascending-sorted list, keeping the order.
 */
using System;
using System.Collections.Generic;

public static class CListExtension
{
	public static void AddSorted<T>(this List<T> @this, T item) where T : IComparable<T>, IEquatable<T>
	{
		if (@this.Count == 0)
		{
			@this.Add(item);
			return;
		}
		if (@this[@this.Count - 1].CompareTo(item) <= 0)
		{
			@this.Add(item);
			return;
		}
		if (@this[0].CompareTo(item) >= 0)
		{
			@this.Insert(0, item);
			return;
		}
		int index = @this.BinarySearch(item);
		if (index < 0)
		{
			// A negative result is the complement of the first larger element's index.
			index = ~index;
		}
		@this.Insert(index, item);
	}
}
