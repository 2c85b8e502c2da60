/*
 * Counts uses per item in a dictionary. Removing an item's last use deletes its entry, so IsUsed
 * means at least one use remains; removing an absent item does nothing.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Collections;


public class UsageCounter<T> : Dictionary<T, int>
{
	public UsageCounter() : base() { }

	public void AddUsage(T item)
	{
		if (TryGetValue(item, out var count))
		{
			this[item] = count + 1;
		}
		else
		{
			Add(item, 1);
		}
	}

	public void RemoveUsage(T item)
	{
		if (TryGetValue(item, out var count))
		{
			if (count == 1)
			{
				Remove(item);
			}
			else
			{
				this[item] = count - 1;
			}
		}
	}

	public bool IsUsed(T item) => ContainsKey(item);
}
