/*
 * Lazily creates one shared instance of T through Activator.CreateInstance. A double-checked lock
 * makes concurrent first accesses produce a single object. Exists checks without creating, and
 * DeleteInstance clears the reference so the next Instance access builds a new one.
 */
using System;

namespace Modules_HotFix
{
    public class Singleton<T> where T : class
    {
        private static readonly object _lock = new object();

        protected Singleton()
        {
        }

        public static bool Exists
        {
            get
            {
                return _instance != null;
            }
        }

        private static T _instance;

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
                            _instance = Activator.CreateInstance<T>();
                        }
                    }
                }

                return _instance;
            }
        }

        public static void DeleteInstance()
        {
            lock (_lock)
            {
                _instance = null;
            }
        }
    }
}
