/*
 * Creates an object of a given type through its parameterless constructor, which reflection finds
 * whether it is public or non-public. The generic Create casts the result of the Type overload.
 * Any failure inside the try block, including the rejection of calls that pass arguments, is
 * passed to ExceptionUtil.Create together with the type name, and what that returns is thrown.
 */
using System;
using System.Collections.Concurrent;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Instances
{
    public static class InstanceFactory
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> typeConstructors     = new ConcurrentDictionary<Type, Func<object>>();
        private static readonly ConcurrentDictionary<Type, Func<object[], object>> typeParameterConstructors = new ConcurrentDictionary<Type, Func<object[], object>>();

        public static T Create<T>(params object[] args) => (T)Create(typeof(T), args);

        public static object Create(Type type, params object[] args) {
            if(type == null)
                throw new ArgumentNullException(nameof(type));

            // Abstract types and interfaces have no constructor to call. They fail here, before
            // the try block, so this ArgumentException is thrown as it is and is not wrapped.
            if(type.IsAbstract || type.IsInterface)
                throw new ArgumentException(string.Format("Cannot create instance of abstract or interface '{0}' type!", type.FullName), nameof(type));

            try {
                // Passing no arguments, or an empty array, selects the parameterless constructor.
                // Passing any argument at all leads to the not-supported throw below.
                if(CollectionUtil.IsNullOrEmpty(args)) {
                    var ctor = type.GetConstructor(
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Instance
                        , null, Type.EmptyTypes, null);

                    if(ctor == null)
                        throw new NotImplementedException("Could not find empty constructor for type '" + type.FullName + "'!");

                    return ctor.Invoke(new object[0]);
                } else
                    throw new NotImplementedException("Constructor with parameters is not supported " + type.FullName + "'!");
            } catch(Exception ex) {
                throw ExceptionUtil.Create(ex,
                    new Item("TYPE", type.FullName)
                    );
            }
        }
    }
}
