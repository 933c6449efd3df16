/*
 * Generic lazy singleton base: Instance builds one T through Activator on first access, using a
 * lock and a double null check so concurrent first calls create only one. DeleteInstance clears
 * it, so the next access builds a fresh one.
 */
using System;
using UnityEngine;

namespace Modules_Lobby
{
    public class Singleton<T> where T : class
    {
        protected Singleton()
        { }

        private static readonly object _lock = new object();
        private static T _instance;

        /// <summary>
        /// Checks for an instance without creating one, unlike Instance.
        /// </summary>
        public static bool Exists => _instance != null;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = Activator.CreateInstance(typeof(T)) as T;
                        }
                    }
                }

                return _instance;
            }
        }

        //only use this function when you want to delete singleton manually.
        public static void DeleteInstance()
        {
            lock (_lock)
            {
                _instance = default(T);
            }
        }
    }

}
