using System.Collections.Generic;

namespace DALVEREX.Telnora {
    /// <summary>
    /// Cache class for calculated values, for example in shader programs.
    /// </summary>
    /// <typeparam name="S">The input value.</typeparam>
    /// <typeparam name="T">The cached output value.</typeparam>
    public class Cache<S, T> {
        /// <summary>
        /// Delegate definition for value creators.
        /// </summary>
        /// <param name="s">The input value.</param>
        /// <returns>The output value</returns>
        public delegate T Creator(S s);

        /// <summary>
        /// The creator delegate.
        /// </summary>
        Creator creator;

        /// <summary>
        /// The resolved cache.
        /// </summary>
        Dictionary<S, T> cache = new Dictionary<S, T>();

        /// <summary>
        /// Creates an instance of the Cache class.
        /// </summary>
        /// <param name="creator">the creator delegate.</param>
        public Cache(Creator creator) {
            // The creator runs once per distinct key, on first access, and never again for that
            // key.
            this.creator = creator;
        }

        /// <summary>
        /// Gets the value for the specified input key.
        /// </summary>
        /// <param name="s">the key</param>
        /// <returns>the value</returns>
        public T this[S s] {
            get {
                // The Dictionary is not synchronized, so concurrent access needs outside locking.
                // A null key throws, and an exception from the creator leaves nothing cached.
                if (!cache.ContainsKey(s))
                    cache[s] = creator(s);
                return cache[s];
            }
        }

        /// <summary>
        /// Gets all computed keys in this cache.
        /// </summary>
        public IEnumerable<S> Keys {
            // These are live views of the dictionary and grow as new keys are requested.
            get { return cache.Keys; }
        }

        /// <summary>
        /// Gets all computed values in this cache.
        /// </summary>
        public IEnumerable<T> Values {
            get { return cache.Values; }
        }
    }
}
