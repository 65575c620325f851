// Stand-in for the kairo framework's FastVector: a growable list with Java Vector-style names.
using System.Collections.Generic;

namespace kairo.unity.util
{
	public class FastVector<T>
	{
		private readonly List<T> items_ = new List<T>();

		public void Add(T item)
		{
			items_.Add(item);
		}

		public void InsertElementAt(T item, int index)
		{
			items_.Insert(index, item);
		}

		public T FirstElement()
		{
			return items_[0];
		}

		public T LastElement()
		{
			return items_[items_.Count - 1];
		}

		public bool Contains(T item)
		{
			return items_.Contains(item);
		}

		public T ElementAt(int index)
		{
			return items_[index];
		}

		public int Size()
		{
			return items_.Count;
		}

		public bool RemoveElement(T item)
		{
			return items_.Remove(item);
		}

		public void RemoveElementAt(int index)
		{
			items_.RemoveAt(index);
		}

		public void RemoveAllElements()
		{
			items_.Clear();
		}

		// Empties the list, keeping its capacity.
		public void RemoveAllElementsKeep()
		{
			items_.Clear();
		}
	}

	public class FastVector : FastVector<object>
	{
	}
}
