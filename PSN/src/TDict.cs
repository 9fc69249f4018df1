/*
 * Wraps a Hashtable held in VirtualMemory, registered on construction and read back through
 * memory[vmindex]. Put checks write access, Get throws undefined for a missing key, and TryGet
 * returns null instead.
 */
using System;
using System.Collections;

namespace PSN
{
	public class TDict : TComposite
	{
		public TDict(VirtualMemory where, int capacity)
		{
			Hashtable table = new Hashtable(capacity);
			RegisterCompositeData(where, table);
		}

		private TDict()
		{
		}

		public override void Exec(ExecutionContext ps)
		{
			// Running a dictionary pushes a clone onto the operand stack instead of acting on its
			// contents.
			ps.PushOpClone(this);
		}

		public Hashtable Hashtable
		{
			get
			{
				return memory[vmindex] as Hashtable;
			}
		}
		
		public int Length
		{
			get
			{
				return this.Hashtable.Count;
			}
		}

		public void Put(TAny key, TAny val)
		{
			if (!IsWriteable())
				throw new Stop(PostScriptError.invalidaccess, "TDict.Put => dictionary is read only");

			Hashtable[key] = val;
		}

		public TAny Get(TAny key)
		{
			if (Hashtable.ContainsKey(key))
				return (TAny) Hashtable[key];

			throw new Stop(PostScriptError.undefined, "symbol " + key + " not found");
		}
		
		public TAny TryGet(TAny key)
		{
			// A missing key and a key stored with a null value both return null here.
			if (Hashtable.ContainsKey(key))
				return (TAny) Hashtable[key];

			return null;
		}
		
		public static new TDict Cast(TAny t)
		{
			TDict result = t as TDict;
			if (result == null)
				throw new Stop(PostScriptError.typecheck, "Dictionary expected but got " + t.TypeString);
				
			return result;
		}

		public override object Clone()
		{
			// The private constructor registers no table, so CopyTo must fill in the clone's
			// storage.
			TDict result = new TDict();
			this.CopyTo(result);
			return result;
		}
		
		public override string TypeString
		{
			get
			{
				return "dicttype";
			}
		}
		
		public override string ToString()
		{
			return "-dict-";
		}
	}
}
