/*
 * Lazily creates one shared instance of T the first time Instance is read. A double-checked lock
 * makes concurrent first calls create only one instance. DeleteInstance drops it, and the next
 * read creates a new one.
 */
using System;

/// <summary>
/// 可缓存对象的单例模式
/// </summary>
namespace Modules_Pokdeng
{
    public class Singleton<T> where T : class
    {
        private static T _instance;
        private static readonly object _lock = new object();

        protected Singleton()
        {
        }

        public static bool Exists
        {
            get { return _instance != null; }
        }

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
                            // Activator.CreateInstance<T> needs T to have a public parameterless
                            // constructor.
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
