/*
 * Base asset for a serialized array of items, with indexed access, enumeration and random picks.
 * Every GetRandom overload returns default when the array is empty and otherwise draws uniformly.
 * The excluding overloads return the only element of a one-item array without checking it;
 * otherwise they redraw until a pick is not excluded.
 */
using System.Collections;

namespace Core.Generic
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;
	using CoreLib;
	using Random = UnityEngine.Random;

	public abstract class CollectionSo<T> : ScriptableObject
	{
		[Space]
		[SerializeField]
		private T[] _groupArray;
		
		public T[] GroupArray => this._groupArray;

		public T this[int index] => this._groupArray[index];

		/// <summary>
		/// A public GetEnumerator lets foreach run over the asset directly.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)this._groupArray).GetEnumerator();
		}

		public int Length => this._groupArray.Length;

		public T GetRandom()
		{
			if(this.GroupArray.Length == 0)
			{
				return default;
			}

			// Unity's integer Random.Range leaves out the upper bound, so the index lies in
			// 0..Length-1.
			return this.GroupArray[Random.Range(0, this.GroupArray.Length)];
		}

		public T GetRandom(T exclude)
		{
			if(this.GroupArray.Length == 0)
			{
				return default;
			}

			if(this.GroupArray.Length == 1)
			{
				return this.GroupArray[0];
			}

			T element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			
			while(element.Equals(exclude))
			{
				element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			}
			
			return element;
		}

		public T GetRandom(Predicate<T> exclude)
		{
			if (this.GroupArray.Length == 0)
			{
				return default;
			}

			if (this.GroupArray.Length == 1)
			{
				return this.GroupArray[0];
			}

			T element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			
			while (exclude.Invoke(element))
			{
				element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			}
			
			return element;
		}

		public T GetRandom(params T[] exclude)
		{
			if (this.GroupArray.Length == 0)
			{
				return default;
			}

			if (this.GroupArray.Length == 1)
			{
				return this.GroupArray[0];
			}

			T element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			
			while (exclude.Contains(element))
			{
				element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			}
			
			return element;
		}

		public T GetRandom(List<T> exclude)
		{
			if (this.GroupArray.Length == 0)
			{
				return default;
			}

			if (this.GroupArray.Length == 1)
			{
				return this.GroupArray[0];
			}

			T element;
			// Same rule as the other overloads, written as a do-while so the first draw needs no
			// separate line.
			do
			{
				element = this.GroupArray[Random.Range(0, this.GroupArray.Length)];
			}
			while (exclude.Contains(element));

			return element;
		}
	}
}
