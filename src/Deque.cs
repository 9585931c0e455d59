/*
 * Extension methods that treat a List<T> as a double-ended queue. Index 0 is the front and Count -
 * 1 is the back.
 */
using System.Collections.Generic;

/// <summary>
/// 双端キュー
/// </summary>
[System.Serializable]
public static class Deque
{
	public static T front<T>(this List<T> self)
	{
		// An empty list returns default(T) instead of throwing, so on a List<int> an empty pop
		// gives 0, the same as a stored 0. A null list throws NullReferenceException inside
		// isEmpty.
		if (isEmpty(self))
			return default(T);
		
		return self[0];
	}

	public static T back<T>(this List<T> self)
	{
		if (isEmpty(self))
			return default(T);

		return self[self.Count - 1];
	}

	public static T pop_front<T>(this List<T> self)
    {
		var front = self.front();
		
		if(!self.isEmpty())
        	self.RemoveAt(0);

        return front;
    }

	public static T pop_back<T>(this List<T> self)
    {
		var back = self.back();
		
		if(!self.isEmpty())
        	self.RemoveAt(self.Count - 1);

        return back;
    }

    public static void push_front<T>(this List<T> self, T value)
    {
        // Inserting at index 0 shifts every element. Inserting at Count in push_back appends, the
        // same as Add.
        self.Insert(0, value);
    }

    public static void push_back<T>(this List<T> self, T value)
    {
        self.Insert(self.Count, value);
    }

    public static bool isEmpty<T>(this List<T> self)
    {
        return self.Count == 0;
    }
}
