namespace DALVEREX.Telnora {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// One-to-one map kept as two dictionaries, so lookups work fast in both directions.
	/// </summary>
	public class Bijection<K, V> {

		/// <summary>
		/// Store the straight bijection data as a dictionary
		/// </summary>
		private Dictionary<K, V> keyValue = new Dictionary<K, V>();


		/// <summary>
		/// Store a dictionary for the inverse keys=item, value=key
		/// </summary>
		/// <remarks>Note that make the arrow go the other direction</remarks>
		private Dictionary<V, K> valueKey = new Dictionary<V, K>();

		#region Constructors

		/// <summary>Create Empty Bijection</summary>
		public Bijection() {
		}

		/// <summary>Sets values from existing dictionary</summary>
		/// <param name="dictionary"> The dictionary</param> 
		public Bijection(Dictionary<K, V> dictionary) {
			foreach (K key in dictionary.Keys) {
				V Value = dictionary[key];
				SetKeyValue(key, Value);
			}
		}
		#endregion

		#region Public Interface

	
		public override string ToString() {
			// Counts valueKey. It is always the same size as keyValue.
			return string.Format("Bijection of {0} pairs from {1} to {2}", valueKey.Keys.Count, typeof(K).Name, typeof(V).Name);
		}
		/// <summary>
		/// Gets number of key/value pairs
		/// </summary>
		public int Count {
			get { return (keyValue.Keys.Count); }
		}

		public IEnumerable<K> Keys {
			get { return keyValue.Keys; }
		}

		public IEnumerable<V> Values {
			get { return keyValue.Values; }
		}

		/// <summary>
		/// Default indexer and property
		/// </summary>
		public V this[K key] {
			get { return keyValue[key]; }
			set { SetKeyValue(key, value); }
		}

		/// <summary>
		/// Return the imge or preimage of given argument
		/// </summary>
		/// <param name="value">Key to look up.</param>
		public K FindKey(V value) {
			// Throws a general Exception, not KeyNotFoundException, for an unknown value.
			if (!valueKey.ContainsKey(value)) throw new Exception("No such value in bijection");
			return valueKey[value];
		}
		#endregion

		#region Private helpers

		/// <summary>
		/// Private method to set key, value pair exept in those conditions
		/// in which it will throw an exception as defined in interface.
		/// </summary>
		private void SetKeyValue(K key, V value) {

			//throw if key is in right hand side of one of the sets
			if (keyValue.ContainsKey(key)) throw new Exception("That key has already been assign a value!");

			//throw if value is already in Left-hand side of one of the sets
			if (keyValue.ContainsValue(value)) throw new Exception("That value has already been set!");

			//setting key/value pair ...
			keyValue[key] = value;

			// Both maps are written only after both checks pass, so a failed insert leaves them in
			// step.
			valueKey[value] = key;

		}
		#endregion
	}
}
