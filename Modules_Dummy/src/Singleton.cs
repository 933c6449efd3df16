/*
 * Generic lazily created singleton base class guarded by double-checked locking.
 */
using System;

namespace Modules_Dummy
{
    public class Singleton<T> where T : class
    {
        private static readonly object _lock = new object();

        protected Singleton()
        {
        }

        private static T _instance = null;

        /// <summary>
        /// 判断单实例是否存在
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
                            // Activator.CreateInstance<T> needs a public parameterless constructor
                            // on T and throws MissingMethodException without one.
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
                // The next Instance access builds a fresh object; until then Exists returns false.
                _instance = null;
            }
        }
    }
}
