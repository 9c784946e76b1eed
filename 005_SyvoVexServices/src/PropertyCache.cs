using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SyvoVex.Services
{
    /// <summary>
    /// Generic class for caching and restoring properties and method results
    /// </summary>
    /// <typeparam name="T">Type of the object to cache properties for</typeparam>
    public class PropertyCache<T>
    {
        private readonly Dictionary<string, Dictionary<string, object>> cache = new();
        private readonly Func<T, string> keySelector;

        /// <summary>
        /// Initializes a new instance of the PropertyCache class
        /// </summary>
        public PropertyCache()
            : this(obj => obj.GetHashCode().ToString())
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyCache class with a custom key selector
        /// </summary>
        /// <param name="keySelector">Function to generate unique keys for instances</param>
        public PropertyCache(Func<T, string> keySelector)
        {
            this.keySelector = keySelector ?? throw new ArgumentNullException(nameof(keySelector));
        }

        /// <summary>
        /// Caches specified properties of an object
        /// </summary>
        /// <param name="obj">Object to cache properties from</param>
        /// <param name="properties">Names of properties to cache</param>
        public void CacheProperties(T obj, params string[] properties)
        {
            var propertyDict = new Dictionary<string, object>();

            foreach (var propName in properties)
            {
                var prop = obj.GetType().GetProperty(propName);
                if (prop != null)
                {
                    propertyDict[propName] = prop.GetValue(obj);
                }
                else if (propName.StartsWith("Get"))
                {
                    // Handle method calls through reflection if needed
                    var method = typeof(T).GetMethod(propName);
                    if (method != null && method.ReturnType != typeof(void))
                    {
                        propertyDict[propName] = method.Invoke(obj, null);
                    }
                }
            }

            var key = keySelector(obj);
            if (cache.TryGetValue(key, out var existing))
            {
                foreach (var entry in propertyDict)
                {
                    existing[entry.Key] = entry.Value;
                }
            }
            else
            {
                cache[key] = propertyDict;
            }
        }

        /// <summary>
        /// Caches the results of specified methods
        /// </summary>
        /// <param name="obj">Object to invoke methods on</param>
        /// <param name="methods">Names of methods to cache results for</param>
        public void CacheMethodResults(T obj, params string[] methods)
        {
            var methodResults = new Dictionary<string, object>();

            foreach (var methodName in methods)
            {
                var method = typeof(T).GetMethod(methodName);
                if (method != null && method.ReturnType != typeof(void))
                {
                    // Call method and store results
                    methodResults[methodName] = method.Invoke(obj, null);
                }
            }

            var key = keySelector(obj);
            if (cache.TryGetValue(key, out var existing))
            {
                foreach (var entry in methodResults)
                {
                    existing[entry.Key] = entry.Value;
                }
            }
            else
            {
                cache[key] = methodResults;
            }
        }

        /// <summary>
        /// Restores cached properties and method results to an object
        /// </summary>
        /// <param name="obj">Object to restore cached values to</param>
        public void ApplyCache(T obj)
        {
            var key = keySelector(obj);

            if (cache.TryGetValue(key, out var propertyDict))
            {
                var cachedKeys = propertyDict!.Keys.ToList();

                foreach (var cachedKey in cachedKeys)
                {
                    // Try as property first
                    var prop = typeof(T).GetProperty(cachedKey);
                    if (prop != null)
                    {
                        if (prop.CanWrite)
                        {
                            prop.SetValue(obj, propertyDict[cachedKey]);
                        }
                    }
                    // Then try as Set method for Get methods
                    else if (cachedKey.StartsWith("Get"))
                    {
                        var setMethod = "Set" + cachedKey.Substring(3);
                        var method = typeof(T).GetMethod(setMethod);
                        if (method != null)
                        {
                            method!.Invoke(obj, new[] { propertyDict[cachedKey] });
                        }
                    }
                }
            }
        }
    }
}
