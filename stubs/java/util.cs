// Stand-in for the kairo framework's Java layer (java.util): Vector, Vector<T>, calendar, date, locale, array maker.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace java.util
{
	// java.util.Vector: a synchronized growable list of objects.
	public class Vector
	{
		protected readonly List<object> list_ = new List<object>();

		public int Size() { lock (list_) return list_.Count; }
		public object ElementAt(int index) { lock (list_) return list_[index]; }
		public object FirstElement() { lock (list_) return list_[0]; }
		public object LastElement() { lock (list_) return list_[list_.Count - 1]; }
		public void Add(object o) { lock (list_) list_.Add(o); }
		public void AddElement(object o) { lock (list_) list_.Add(o); }
		public void InsertElementAt(object o, int index) { lock (list_) list_.Insert(index, o); }
		public void SetElementAt(object o, int index) { lock (list_) list_[index] = o; }
		public bool Contains(object o) { lock (list_) return list_.Contains(o); }
		public int IndexOf(object o) { lock (list_) return list_.IndexOf(o); }
		public bool RemoveElement(object o) { lock (list_) return list_.Remove(o); }
		public void RemoveElementAt(int index) { lock (list_) list_.RemoveAt(index); }
		public void RemoveAllElements() { lock (list_) list_.Clear(); }
		public void Clear() { lock (list_) list_.Clear(); }
	}

	// Typed view: the same list, elements read back as T.
	public class Vector<T> : Vector
	{
		public new T ElementAt(int index) { return (T)base.ElementAt(index); }
		public new T FirstElement() { return (T)base.FirstElement(); }
		public new T LastElement() { return (T)base.LastElement(); }

		public IEnumerator<T> GetEnumerator()
		{
			object[] items;
			lock (list_) items = list_.ToArray();
			foreach (object o in items) yield return (T)o;
		}
	}

	public class JDate
	{
		public readonly long time_;
		public JDate(long time) { time_ = time; }
	}

	public class JCalendar
	{
		private DateTime time_ = DateTime.Now;

		public static JCalendar GetInstance() { return new JCalendar(); }
		public void SetTime(JDate date) { time_ = DateTimeOffset.FromUnixTimeMilliseconds(date.time_).LocalDateTime; }

		// Java Calendar fields: 1 YEAR, 2 MONTH (0-based), 5 DAY_OF_MONTH, 11 HOUR_OF_DAY, 12 MINUTE, 13 SECOND.
		public int Get(int field)
		{
			switch (field) {
			case 1: return time_.Year;
			case 2: return time_.Month - 1;
			case 5: return time_.Day;
			case 11: return time_.Hour;
			case 12: return time_.Minute;
			case 13: return time_.Second;
			}
			throw new ArgumentException("field " + field);
		}
	}

	public class JLocale
	{
		private readonly CultureInfo culture_;
		private JLocale(CultureInfo culture) { culture_ = culture; }
		public static JLocale GetDefault() { return new JLocale(CultureInfo.CurrentCulture); }
		public string GetCountry() { return culture_.IsNeutralCulture || culture_.Name == "" ? "" : new RegionInfo(culture_.Name).TwoLetterISORegionName; }
	}

	public static class JTool
	{
		// new T[d0][d1]...: a jagged array of the given sizes.
		public static T MakeArray<T>(params int[] dims) { return (T)(object)Make(typeof(T), dims, 0); }

		private static Array Make(Type type, int[] dims, int i)
		{
			Type elem = type.GetElementType();
			Array a = Array.CreateInstance(elem, dims[i]);
			if (i + 1 < dims.Length) {
				for (int k = 0; k < dims[i]; k++) a.SetValue(Make(elem, dims, i + 1), k);
			}
			return a;
		}
	}
}
