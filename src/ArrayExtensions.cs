using System;
using System.Linq;
using UnityEngine;

public static class ArrayExtensions
{
	public static T RandomItem<T>(this T[] array)
	{
		// Range with int arguments excludes the max, so the index is 0..Length-1; an empty array
		// throws.
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

    /// <summary>
    /// Items are unique only when count is smaller than the number of different items; otherwise
    /// repeats are allowed, so a count of 5 from 3 items always works.
    /// </summary>
    public static T[] RandomArray<T>(this T[] array, int count)
    {
        T[] randomizedArray = new T[count];
        bool unique = count < array.Distinct().Count();

        for(int i = 0 ; i < count; i++)
        {
            if(unique)
            {
                T randomItem = array.RandomItem();
                // Uniqueness relies on Equals, so an array with duplicate values still gives
                // distinct results, and null items are never treated as already taken. Duplicates
                // don't count towards the different items, so the loop always finds a new one.
                while(randomizedArray.Contains(randomItem))
                    randomItem = array.RandomItem();
                randomizedArray[i] = randomItem;  
            }
            else
                randomizedArray[i] = array.RandomItem();
        }

		return randomizedArray;
    }

    /// <summary>
    /// Same as RandomArray, but canRepeat=true skips the uniqueness check even when count is small.
    /// </summary>
    public static T[] RandomArray<T>(this T[] array, int count, bool canRepeat)
    {
        T[] randomizedArray = new T[count];
        bool unique = count < array.Distinct().Count();

        for(int i = 0 ; i < count; i++)
        {
            if(unique)
            {
                T randomItem = array.RandomItem();
                if(!canRepeat)
                {
                    while(randomizedArray.Contains(randomItem))
                        randomItem = array.RandomItem();
                }
                randomizedArray[i] = randomItem;  
            }
            else
                randomizedArray[i] = array.RandomItem();
        }

		return randomizedArray;
    }

    public static bool Contains<T>(this T[] array, T obj)
    {
        for(int i = 0 ; i < array.Length; i++)
        {
            // Null entries never match, so searching for null returns false.
            if(array[i] != null && array[i].Equals(obj))
                return true;
        }

        return false;
    }


	public static Transform[] Childs(this Transform transform)
	{
		Transform[] childs = new Transform[transform.childCount];

		for (int i = 0, count = transform.childCount; i < count; i++)
			childs[i] = transform.GetChild(i);
		
		return childs;
	}

	// The List versions: an empty list gives default (null for objects) instead of throwing,
	// which callers rely on.
	public static T RandomItem<T>(this System.Collections.Generic.List<T> list)
	{
		if (list.Count == 0)
			return default(T);
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T LastItem<T>(this System.Collections.Generic.List<T> list)
	{
		if (list.Count == 0)
			return default(T);
		return list[list.Count - 1];
	}

	/// <summary>
	/// Up to count different items in random order; a shorter list gives all its items.
	/// </summary>
	public static System.Collections.Generic.List<T> RandomItems<T>(this System.Collections.Generic.List<T> list, int count)
	{
		var pool = new System.Collections.Generic.List<T>(list);
		var result = new System.Collections.Generic.List<T>();
		while (result.Count < count && pool.Count > 0)
		{
			int i = UnityEngine.Random.Range(0, pool.Count);
			result.Add(pool[i]);
			pool[i] = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		return result;
	}

}
