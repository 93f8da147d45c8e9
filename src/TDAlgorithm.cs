/*
 * Sorts a sequence into a new array by recursive merge sort, using a compare function that returns
 * a negative value when its first argument should come first. MergeSort counts the items, splits
 * them at the midpoint into two lists, sorts each half and joins them with the lazy Merge
 * iterator, then copies the result into the output array. Merge2 does the same merge eagerly into
 * a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TDAlgorithm{

	public delegate int CompareFunction <T>(T a, T b);
	
	// See http://en.wikipedia.org/wiki/Merge_sort
	public static T[] MergeSort <T>(IEnumerable<T> items,
            CompareFunction<T> compare)
		{
			int cnt = 0;
			foreach(var item in items)
			{
				cnt++;
			}

			if(cnt > 1)
			{
				
				// For 5 items mid is 2, so left gets the first two and right the last three; 0 or
				// 1 items skip the split and are copied unchanged.
				int mid = cnt/2;

				int pos = 0;

				List<T> left = new List<T>();
				List<T> right = new List<T>();

				foreach(var item in items)
				{
					if(pos < mid)
					{
						left.Add(item);
						pos++;
					}else{
						right.Add(item);
					}
				}
				
				items = Merge<T>(
			        MergeSort(left, compare),
			        MergeSort(right, compare), compare
			    );
			}
			
			T[] output = new T[cnt];

			int cnt_index = 0;
			foreach(var item in items)
			{
				output[cnt_index++] = item;
			}
			
			return output;
		}

	static IEnumerable<T> Merge2 <T>(IEnumerable<T> a1,
            IEnumerable<T> a2, CompareFunction<T> compare)
		{
			
			var e1 = a1.GetEnumerator();
			var e2 = a2.GetEnumerator();
			
			bool bE1 = e1.MoveNext();
			bool bE2 = e2.MoveNext();
			
			
			T i1 = e1.Current;
			T i2 = e2.Current;

			List<T> ret_val = new List<T>();

			while (bE1 || bE2)
			{
				if (!bE2 || (bE1) && compare(i1, i2) < 0)
				{
					ret_val.Add(i1);
					
					bE1 = e1.MoveNext();
					if(bE1)i1 = e1.Current;
				}
				else
				{
					ret_val.Add(i2);
					
					bE2 = e2.MoveNext();
					if(bE2)i2 = e2.Current;
				}
			}
			return ret_val;
		}


	// assumes each <a1> and <a2> are sorted (i.e., each is the output of
	// MergeSort)
	static IEnumerable<T> Merge <T>(IEnumerable<T> a1,
            IEnumerable<T> a2, CompareFunction<T> compare)
		{
			
			var ite1 = a1.GetEnumerator();
			var ite2 = a2.GetEnumerator();
			var exists1 = ite1.MoveNext();
			var exists2 = ite2.MoveNext();
			while (exists1 && exists2){
				var x1 = ite1.Current;
				var x2 = ite2.Current;
				// On a tie (compare returns 0) the element from a2 is yielded first; once one side
				// runs out, the other side's remaining items follow in order.
				if (compare(x1,x2) < 0){
					yield return x1;
					exists1 = ite1.MoveNext();
				}
				else{
					yield return x2;
					exists2 = ite2.MoveNext();
				}
			}
			while (exists1){
				yield return ite1.Current;
				exists1 = ite1.MoveNext();
			}
			while (exists2){
				yield return ite2.Current;
				exists2 = ite2.MoveNext();
			}
		}
}
