// Stand-in for the platform's class Cols (namespace PRITATO.Command.Collection): an ordered
// collection by key and by index, handed on to OrderedDictionary.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PRITATO.Command.Collection
{
	public class Cols
	{
		private OrderedDictionary _Items = new OrderedDictionary();

		public int Count
		{
			get { return _Items.Count; }
		}

		public object Item(int index)
		{
			return _Items[index];
		}

		public object Item(string key)
		{
			if (!_Items.Contains(key)) throw new KeyNotFoundException(key);
			return _Items[key];
		}

		/// <summary>
		/// 重复的键抛出ArgumentException
		/// </summary>
		public void Add(string key, object item)
		{
			_Items.Add(key, item);
		}

		public void Remove(string key)
		{
			if (!_Items.Contains(key)) throw new KeyNotFoundException(key);
			_Items.Remove(key);
		}

		public void Remove(int index)
		{
			_Items.RemoveAt(index);
		}

		public void Clear()
		{
			_Items.Clear();
		}
	}
}
