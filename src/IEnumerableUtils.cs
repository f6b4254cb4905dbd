/*
 * Extension helpers for sequences. Most of them stay lazy and run only when enumerated.
 * IEnumForEach is the exception and runs its action straight away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class IEnumerableUtils
{
	static readonly System.Random random = new System.Random();
	
	/// <summary>
	/// Runs the action over every element immediately, then returns the same sequence so that calls
	/// can be chained.
	/// </summary>
	public static IEnumerable<T> IEnumForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
	{
		foreach (T x in enumerable)
		{
			action(x);
		}
		return enumerable;
	}

	public static IEnumerable<T> RandomOrder<T>(this IEnumerable<T> enumerable)
	{
		// Tags each element with a random key and sorts by that key; the work is deferred, so each
		// enumeration gives a fresh order.
		return enumerable.Select(x => (x, random.Next())).OrderBy(x => x.Item2).Select(x => x.Item1);
	}
	
	public static IEnumerable<T> Apply<T>(this IEnumerable<T> source, Action<T> action) where T : class
	{
		// Lazy: the action runs only when the result is enumerated, and again on every
		// enumeration.
		return source.Select(x => { action(x); return x; });
	}

	/// <summary>
	/// ConcatOne on an instance of this type adds to its own list and returns the same object, so
	/// any earlier reference to it also yields the added item.
	/// </summary>
	private class SingleConcattableIEnumerable<T>: IEnumerable<T>
	{
		readonly List<T> concattedItems;
		readonly IEnumerable<T> source;

		public SingleConcattableIEnumerable(IEnumerable<T> source, T item)
		{
			concattedItems = new List<T>() {
				item
			};
			this.source = source;
		}
		
		public IEnumerator<T> GetEnumerator()
		{
			return source.Concat(concattedItems).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public SingleConcattableIEnumerable<T> AddItem(T item)
		{
			concattedItems.Add(item);
			return this;
		}
	}
	
	public static IEnumerable<T> ConcatOne<T>(this IEnumerable<T> source, T item) => source is SingleConcattableIEnumerable<T> cIEnum ? cIEnum.AddItem(item) : new SingleConcattableIEnumerable<T>(source, item);
	
	/// <summary>
	/// times counts extra copies: times 2 yields the source three times, and times 0 yields it
	/// once.
	/// </summary>
	public static IEnumerable<T> Repeat<T>(this IEnumerable<T> source, int times)
	{
		if (times < 0)
			throw new ArgumentOutOfRangeException("times");
		
		IEnumerable<T> concat = source;
		for(int i = 0; i < times; i++)
			concat = concat.Concat(source);
		return concat;
	}
	
	
	public static IEnumerable<T> SelectNotNullU<S,T>(this IEnumerable<S> source, Func<S, T> selector)
		where S : UnityEngine.Object
		where T : UnityEngine.Object
	{
		// Filters with UnityEngine.Object's bool conversion, which also drops destroyed objects.
		return source.Select(selector).Where(x=>x);
	}
	public static IEnumerable<T> SelectNotNull<S,T>(this IEnumerable<S> source, Func<S, T> selector)
		where T : class
	{
		return source.Select(selector).Where(x=>x != null);
	}

	/// <summary>
	/// src advances on every step, but sparse advances only after condition accepted the previous
	/// pair. With src 1,2,3, sparse 2,3 and an equality test, the pairs are (1,2,false), (2,2,true)
	/// and (3,3,true).
	/// </summary>
	public static IEnumerable<T> ZipSparse<S1,S2,T>(this IEnumerable<S1> src, IEnumerable<S2> sparse, Func<S1,S2,bool> condition, Func<S1,S2,bool,T> combiner)
	{
		using (var e1 = src.GetEnumerator())
		using (var e2 = sparse.GetEnumerator())
		{
			var e2accepted = true;
			while (e1.MoveNext())
			{
				if(e2accepted)
					e2.MoveNext();

				var item = e1.Current;
				var sparseItem = e2.Current;
				e2accepted = condition(item, sparseItem);
				yield return combiner(item, sparseItem, e2accepted);
			}
		}
	}
}
