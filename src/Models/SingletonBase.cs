using System;
using System.Threading;

namespace BelbeZo.Models
{
    /// <summary>
    /// Base of the program's single shared objects. Instance is created on first use, once, even
    /// when several threads ask at the same time. The derived type keeps its parameterless
    /// constructor private, so nothing else can create a second one.
    /// </summary>
    /// <typeparam name="T">The derived type itself, e.g. Log : SingletonBase&lt;Log&gt;</typeparam>
    public abstract class SingletonBase<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(CreateInstance, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// The single instance of T, created on the first read.
        /// </summary>
        public static T Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        /// <summary>
        /// Runs T's non-public parameterless constructor, then ConstructorInit on the new object.
        /// </summary>
        private static T CreateInstance()
        {
            T instance = (T)Activator.CreateInstance(typeof(T), true);

            ((SingletonBase<T>)(object)instance).ConstructorInit();

            return instance;
        }

        /// <summary>
        /// Called once, right after the constructor of the single instance has run.
        /// </summary>
        protected virtual void ConstructorInit()
        {
            //nothing to do
        }
    }
}
