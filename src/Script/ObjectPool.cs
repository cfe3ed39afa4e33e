/*
 * Generic pool that keeps free items on a stack and the items handed out in a set. GetItem creates
 * a new item when none is free, and ReleaseItem ignores items it did not hand out or has already
 * taken back.
 */
using System;
using System.Collections.Generic;

namespace Library.Collections
{
	public class ObjectPool<T>
	{
		Func<T> _factory;
		Stack<T> _freeItems = new Stack<T>();
		HashSet<T> _usedItems = new HashSet<T>();

		public ObjectPool(Func<T> factory, int initialSize)
		{
			_factory = factory;
			Warm(initialSize);
		}

		public int Count
		{
			get { return _freeItems.Count + _usedItems.Count; }
		}

		public void Warm(int size)
		{
			for(int i = 0; i < size; i++){
				_freeItems.Push(_factory());
			}
		}

		public T GetItem()
		{
			T item = _freeItems.Count > 0 ? _freeItems.Pop() : _factory();
			_usedItems.Add(item);
			return item;
		}

		public void ReleaseItem(T item)
		{
			if(_usedItems.Remove(item)){
				_freeItems.Push(item);
			}
		}
	}
}
