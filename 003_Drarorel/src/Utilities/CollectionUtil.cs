using System;
using System.Collections;
using System.Collections.Generic;

namespace Drarorel.Utilities {
	/// <summary>
	/// 集合类，数组，链表，等工具类
	/// </summary>
	public static class CollectionUtil {
		#region IsNullOrEmpty, IsNotNullOrEmpty

		/// <summary>
		/// 判断数组集合 是否为null 或者 单元素为 0
		/// </summary>
		/// <param name="collection">需要判断的集合, 类型为 <see cref="Drarorel.Collections.IArray"/></param>
		/// <returns>
		/// <c>true</c> 如果判断的集合为 <c>null</c> or 单元素为 0
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNullOrEmpty(Collections.IArray collection) {
			return collection == null || collection.Count == 0;
		}

		/// <summary>
		/// 判断数组集合 是否不为null 且单元素不为 0
		/// </summary>
		/// <param name="collection">需要判断的集合, 类型为 <see cref="Drarorel.Collections.IArray"/></param>
		/// <returns>
		/// <c>true</c> 如果判断的集合不为 <c>null</c> 且单元素不为 0
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNotNullOrEmpty(Collections.IArray collection) {
			return !IsNullOrEmpty(collection);
		}

		/// <summary>
		/// 判断集合 是否为null 或者 单元素为 0
		/// </summary>
		/// <param name="collection">需要判断的集合, 类型为 <see cref="System.Collections.ICollection"/></param>
		/// <returns>
		/// <c>true</c> 如果判断的集合为 <c>null</c> or 单元素为 0
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNullOrEmpty(ICollection collection) {
			return collection == null || collection.Count == 0;
		}

		/// <summary>
		/// 判断集合 是否不为null 且单元素不为 0
		/// </summary>
		/// <param name="collection">需要判断的集合, 类型为 <see cref="System.Collections.ICollection"/></param>
		/// <returns>
		/// <c>true</c> 如果判断的集合不为 <c>null</c> 且单元素不为 0.
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNotNullOrEmpty(ICollection collection) {
			return !IsNullOrEmpty(collection);
		}

		/// <summary>
		/// 判断数组 是否为null 或者 单元素为 0
		/// </summary>
		/// <param name="array">需要判断的数组</param>
		/// <returns>
		/// <c>true</c> 如果判断的集合为 <c>null</c> 或 单元素为 0
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNullOrEmpty(Array array) {
			return array == null || array.Length == 0;
		}

		/// <summary>
		/// 判断数组 是否不为null 且单元素不为 0
		/// </summary>
		/// <param name="array">需要判断的数组</param>
		/// <returns>
		/// <c>true</c> 如果判断的集合不为 <c>null</c> 且单元素不为 0.
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNotNullOrEmpty(Array array) {
			return !IsNullOrEmpty(array);
		}

		/// <summary>
		/// 判断字典 集合是否为null 或者 单元素为 0
		/// </summary>
		/// <param name="dictionary">需要判断的集合, 类型为 <see cref="System.Collections.IDictionary"/></param>
		/// <returns>
		/// <c>true</c> 如果判断的集合为 <c>null</c> or 单元素为 0
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNullOrEmpty(IDictionary dictionary) {
			return dictionary == null || dictionary.Count == 0;
		}

		/// <summary>
		/// 判断字典 是否不为null 且单元素不为 0
		/// </summary>
		/// <param name="dictionary">需要判断的集合, 类型为 <see cref="System.Collections.IDictionary"/></param>
		/// <returns>
		/// <c>true</c> 如果判断的集合不为 <c>null</c> 且单元素不为 0.
		/// <c>false</c> 否则.
		/// </returns>
		public static bool IsNotNullOrEmpty(IDictionary dictionary) {
			// Written out directly instead of negating IsNullOrEmpty; both forms give the same
			// result.
			return dictionary != null && dictionary.Count != 0;
		}
		#endregion

		/// <summary>
		/// Gets the bytes form bytes.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="index">The index.</param>
		/// <param name="count">The count.</param>
		/// <returns><c>byte[]</c></returns>
		public static byte[] GetBytes(byte[] value, int index, int count = -1) {
			// A null or zero-length source returns null rather than an empty array, so callers
			// must check for null.
			if(value == null || value.Length == 0)
				return null;

			// The default of -1 means "to the end": with a 10-byte value and index 4, count
			// becomes 6. Any other negative count or an index past the end makes BlockCopy throw.
			if(count == -1)
				count = value.Length - index;

			var buffer = new byte[count];
			Buffer.BlockCopy(value, index, buffer, 0, count);
			return buffer;
		}

		/// <summary>
		/// 获取 collection 中的正确的值 在 index 位置
		/// if fail, will return default value(TValue)
		/// </summary>
		/// <typeparam name="TValue">形参值</typeparam>
		/// <param name="collection">collection</param>
		/// <param name="index">index</param>
		/// <returns><c>TValue</c>获取的值 or default(形参)</returns>
		public static TValue GetValue<TValue>(ICollection<TValue> collection, int index) {
			// Any index at or beyond Count yields default(TValue), so a missing item and a stored
			// default value look the same. A negative index passes this check and also falls
			// through to the default.
			if(collection == null || collection.Count == 0 || collection.Count <= index)
				return default(TValue);

			int pos = 0;
			// Plain ICollection has no indexer, so the item is found by walking the enumeration;
			// the cost grows with index, and the order is whatever the collection enumerates.
			foreach(var item in collection) {
				if(pos++ == index)
					return item;
			}

			return default(TValue);
		}

		/// <summary>
		/// 获取 list 中的正确的值 在 index 位置
		/// if fail, will return default value(TValue)
		/// </summary>
		/// <typeparam name="TValue">形参值</typeparam>
		/// <param name="collection">collection</param>
		/// <param name="index">index</param>
		/// <returns><c>TValue</c>获取的值 or default(形参)</returns>
		public static TValue GetValue<TValue>(IList<TValue> collection, int index) {
			// Unlike the ICollection overload, a negative index reaches the indexer here and
			// throws instead of returning the default.
			return (collection == null || collection.Count == 0 || collection.Count <= index)
				? default(TValue) 
				: collection[index];
		}

		/// <summary>
		/// http://www.dotnetperls.com/list-getrange
		/// </summary>
		public static List<TValue> GetRange<TValue>(List<TValue> list, int pos, int range) {
			// An out-of-range start gives a new empty list, never null. A negative pos passes this
			// check and makes List.GetRange throw.
			if(list == null || list.Count == 0 || pos >= list.Count)
				return new List<TValue>();

			// The length is clipped to what remains: with 5 items, pos 3 and range 10, two items
			// come back. A negative range still throws.
			return list.GetRange(pos, Math.Min(range, list.Count - pos));
		}
	}
}
