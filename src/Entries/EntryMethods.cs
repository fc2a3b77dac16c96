/*
 * Generic helpers that read or write one field of a DataTable row. Each finds the first row whose
 * key field equals a given value, and both do nothing when Methods.IsOnline is false. Unlike Get,
 * Set has no catch, so a missing row or column throws to the caller.
 */
using System;
using System.Data;
using System.Linq;

using Tools;

namespace TriviaRetriever.Entries
{
	internal static class EntryMethods
	{
		internal static T Get<T, T2>( this DataTable Table, String whereField, T2 equalsVal, String getField)
		{
			try
			{
				// Any failure, including no matching row, yields default(T).
				return Methods.IsOnline ? Table
												.AsEnumerable()
												.First(Row => Row.Field<T2>(whereField).Equals(equalsVal))
												.Field<T>(getField) : default(T);
			}
			catch { return default(T); }
		}
		internal static void Set<T, T2>(DataTable Table, String whereField, T2 equalsVal, String setField, T setVal)
		{
			if (Methods.IsOnline)
				Table
					.AsEnumerable()
					.First(row => row.Field<T2>(whereField).Equals(equalsVal))
					.SetField(setField, setVal);
		}
	}
}
