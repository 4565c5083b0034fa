/*
 * Stores each value under both a Guid and a name, keeping two hashtables in step so the value can
 * be found by either key. Add rejects a pair if either key is already used. Remove takes both keys
 * because neither table knows the other's key. Values and ToArray read from the Guid table.
 */
using System;
using System.Collections;

namespace TelbeTro.Suite.Core.Utils.Collections
{
	public class NameIdHashtable
	{
		private Hashtable byId;
		private Hashtable byName;

		public NameIdHashtable()
		{
			byId = new Hashtable();
			byName = new Hashtable();
		}
		
		public NameIdHashtable(bool bCaseInsensitive)
		{
			byId = new Hashtable();
			if (bCaseInsensitive)
				byName = new Hashtable(System.Collections.CaseInsensitiveHashCodeProvider.Default, System.Collections.CaseInsensitiveComparer.Default);
			else
				byName = new Hashtable();
		}

		public void Add(Guid id, string name, object value)
		{
			// Both tables are checked before either is written, so a clash on only one key does
			// not leave the value in just one table.
			if (byId.ContainsKey(id) || byName.ContainsKey(name))
				throw new ArgumentException("Key already exists");
			byId.Add(id,value);
			byName.Add(name,value);
		}
		public void Remove(Guid id, string name)
		{
			// Each table is changed on its own, so both of a value's entries go only when the id
			// and name are the same pair given to Add.
			byId.Remove(id);
			byName.Remove(name);
		}
		public void Clear()
		{
			byId.Clear();
			byName.Clear();
		}
		public bool Contains(Guid id)
		{
			return byId.Contains(id);
		}
		public bool Contains(string name)
		{
			return byName.Contains(name);
		}
		public bool Contains(Guid id, string name)
		{
			// True if either key is taken; this is the same test Add uses to reject a pair.
			return byId.Contains(id) || byName.Contains(name);
		}
		public object[] ToArray(Type type)
		{
			// Array.CreateInstance builds an array of the given type, so ToArray(typeof(string))
			// returns a string[]. The cast to object[] needs a reference type, and each stored
			// value must fit that type.
			object[] array = (object[]) Array.CreateInstance(type, byId.Count);
			int i=0;
			foreach (object val in byId.Values)
			{
				array[i] = val;
				i++;
			}
			return array;
		}

		/// <summary>
		/// Returns null for an unknown id instead of throwing.
		/// </summary>
		public object this [ Guid id ]
		{
			get
			{
				if (byId.Contains(id))
					return byId[id];
				else
					return null;
			}
		}
		public object this [ string name ]
		{
			get
			{
				if (byName.Contains(name))
					return byName[name];
				else
					return null;
			}
		}
		public object[] Values
		{
			get
			{
				object[] array = new object[byId.Count];
				int i=0;
				foreach (object val in byId.Values)
				{
					array[i] = val;
					i++;
				}
				return array;
			}
		}
	}
}
