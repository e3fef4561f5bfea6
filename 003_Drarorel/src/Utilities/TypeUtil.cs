/*
 * Answers reflection questions about types: element types of arrays and lists, key and value types
 * of dictionaries, subclass and interface relations, enum underlying values, and convertibility,
 * serializability and elementary-type checks. Most answers are memoized in SyncTable caches, which
 * the static constructor also adds to CacheUtil under fixed names. The list and dictionary helpers
 * call IsSubclass. Each cache is filled on its first miss, so an answer is computed once per type
 * and then reused, including a null result.
 */
namespace Drarorel.Utilities {
    
    using Drarorel.Collections;
    using Drarorel.Serialization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    
    /// <summary>
    /// Utility class for Type manipulation.
    /// </summary>
    public static class TypeUtil {
        
        private static readonly object syncRoot = new object();
        private static readonly SyncTable<Type, Type> cacheListValues;
        private static readonly SyncTable<Type, Type> cacheDictionaryKeys;
        private static readonly SyncTable<Type, Type> cacheDictionaryValues;
        /// <summary>
        /// A two-level cache keyed by type hash codes. The outer key is the type being checked and
        /// the inner key is the candidate ancestor, so each pair of types is tested by reflection
        /// at most once.
        /// </summary>
        private static readonly SyncTable<int, SyncTable<int, bool>> cacheSubClass;
        private static readonly SyncTable<Type, bool> cacheConvertible;
        private static readonly SyncTable<Type, bool> cacheSerializable;
        private static readonly SyncTable<Type, TypeCode> cacheEnumUnderlingTypes;
        
        static TypeUtil() {
            CacheUtil.Add("__app_type_listValues", cacheListValues = new SyncTable<Type, Type>(10));
            CacheUtil.Add("__app_type_dicKeys", cacheDictionaryKeys = new SyncTable<Type, Type>(10));
            CacheUtil.Add("__app_type_dicValues", cacheDictionaryValues = new SyncTable<Type, Type>(10));
            CacheUtil.Add("__app_type_subClass", cacheSubClass = new SyncTable<int, SyncTable<int, bool>>(2500));
            CacheUtil.Add("__app_type_convertible", cacheConvertible = new SyncTable<Type, bool>(10));
            CacheUtil.Add("__app_type_serializable", cacheSerializable = new SyncTable<Type, bool>(10));
            CacheUtil.Add("__app_type_enumUnderlingTypes", cacheEnumUnderlingTypes = new SyncTable<Type, TypeCode>(10));
        }
        
        /// <summary>
        /// Gets the type of list value, i.e. <paramref name="type"/> can be collection class such as 
        /// List<int> and this method will return the type of individual int elements, e.g. int. 
        /// </summary>
        public static Type GetTypeOfListValue(Type type) {
            if (type == null) {
                throw new ArgumentNullException("type");
            }
            Type result;
            // A cached null counts as a hit, so the resolution chain below runs once per type.
            if (!cacheListValues.TryGetValue(type, out result)) {
                // Checks run in order: arrays, then List<> and generic types derived from its
                // definition, then other IList or ICollection types, then the base type. For
                // example, int[] gives int and List<string> gives string.
                if (type.IsArray) {
                    result = type.GetElementType();
                }
                else {
                    // IsSubclass is asked about the open definition, so both List<int> and a
                    // generic class derived from List<> return their first type argument.
                    if (type.IsGenericType && IsSubclass(type.GetGenericTypeDefinition(), typeof(List<>))) {
                        result = type.GetGenericArguments()[0];
                    }
                    else {
                        if (IsSubclass(type, typeof(IList)) || IsSubclass(type, typeof(ICollection))) {
                            // Other IList or ICollection types take the element type from
                            // their IEnumerable<T>; a non-generic one such as ArrayList gives null.
                            Type items = type.GetInterface(typeof(IEnumerable<>).Name);
                            result = items != null ? items.GetGenericArguments()[0] : null;
                        }
                        else {
                            // Types that are not lists are retried through their base classes.
                            // Once a type with no base is reached, ArgumentException is thrown.
                            if (type.BaseType != null) {
                                result = TypeUtil.GetTypeOfListValue(type.BaseType);
                            }
                            else {
                                // Nothing is cached on this path, so every call with the same type
                                // walks the chain and throws again.
                                throw new ArgumentException(string.Concat("Invalid list type: '", type.FullName, "'"));
                            }
                        }
                    }
                }
                cacheListValues.Add(type, result);
            }
            return result;
        }
        
        /// <summary>
        /// Gets the type of dictionary key.
        /// </summary>
        public static Type GetTypeOfDictionaryKey(Type type) {
            if (type == null) {
                throw new ArgumentNullException("type");
            }
            Type result;
            if (!cacheDictionaryKeys.TryGetValue(type, out result)) {
                // Dictionary<,> and generic types derived from its definition return their first
                // type argument; for example, Dictionary<string, int> gives string.
                if (type.IsGenericType && IsSubclass(type.GetGenericTypeDefinition(), typeof(Dictionary<,>))) {
                    result = type.GetGenericArguments()[0];
                }
                else {
                    // Other IDictionary types resolve through a generic base class. For example, a
                    // class derived from Dictionary<string, int> gives string. A type with a
                    // non-generic base, such as Hashtable, gives null, and that null is cached.
                    if (typeof(IDictionary).IsAssignableFrom(type)) {
                        if (type.BaseType != null && type.BaseType.IsGenericType) {
                            result = TypeUtil.GetTypeOfDictionaryKey(type.BaseType);
                        }
                        else {
                            result = null;
                        }
                    }
                    else {
                        // Types not implementing IDictionary throw and are not cached.
                        throw new ArgumentException(string.Concat("Invalid dictionary type: '", type.FullName, "'"));
                    }
                }
                cacheDictionaryKeys.Add(type, result);
            }
            return result;
        }
        
        /// <summary>
        /// Gets the type of dictionary value.
        /// </summary>
        public static Type GetTypeOfDictionaryValue(Type type) {
            if (type == null) {
                throw new ArgumentNullException("type");
            }
            Type result;
            if (!cacheDictionaryValues.TryGetValue(type, out result)) {
                if (type.IsGenericType && IsSubclass(type.GetGenericTypeDefinition(), typeof(Dictionary<,>))) {
                    // Same resolution as GetTypeOfDictionaryKey, but takes the second type
                    // argument; for example, Dictionary<string, int> gives int.
                    result = type.GetGenericArguments()[1];
                }
                else {
                    if (typeof(IDictionary).IsAssignableFrom(type)) {
                        if (type.BaseType != null && type.BaseType.IsGenericType) {
                            result = TypeUtil.GetTypeOfDictionaryValue(type.BaseType);
                        }
                        else {
                            result = null;
                        }
                    }
                    else {
                        throw new ArgumentException(string.Concat("Invalid dictionary type: '", type.FullName, "'"));
                    }
                }
                cacheDictionaryValues.Add(type, result);
            }
            return result;
        }

        /// <summary>
        /// Determines whether the specified type is subclass of other type.
        /// </summary>
        /// <param name="type">Base type</param>
        /// <param name="subType">Possible subclass type</param>
        /// <param name="ifEquals">if set to <c>true</c> returns true by default if <paramref name="type"/> and 
        /// <paramref name="subType"/> are of the same type.</param>
        /// <returns>
        /// 	<c>true</c> if type is subclass, <c>false</c> otherwise.
        /// </returns>
        public static bool IsSubclass(Type type, Type subType, bool ifEquals = true) {
            // The result is true when type is, derives from, or implements subType. For example,
            // IsSubclass(typeof(ArrayList), typeof(IList)) is true and the reversed call is false.
            // Null on either side returns false before any caching.
            if (type == null || subType == null) {
                return false;
            }

            // Equal types skip the cache and return ifEquals. Only this top-level pair honors
            // ifEquals; the internal walk always counts equality as a match.
            if (type == subType) {
                return ifEquals;
            }

            bool val;
            int tHash = type.GetHashCode();

            SyncTable<int, bool> table;
            if (!cacheSubClass.TryGetValue(tHash, out table)) {
                cacheSubClass.Add(tHash, table = new SyncTable<int, bool>());
            }
            
            int stHash = subType.GetHashCode();
            if (!table.TryGetValue(stHash, out val)) {
                // The computed answer is stored for the pair, so the reflection walk runs once per
                // pair of hash codes.
                table.Add(stHash, val = IsSubclassInternal(type, subType, true));
            }

            return val;
        }

        private static bool IsSubclassInternal(Type type, Type subType, bool root = true) {
            if (type == null || subType == null) {
                return false;
            }

            if (type == subType) {
                return true;
            }

            // Interfaces are searched only when the target is an interface; each interface of type
            // is compared recursively.
            if (subType.IsInterface) {
                foreach (var intf in type.GetInterfaces()) {
                    if (IsSubclassInternal(intf, subType)) {
                        return true;
                    }
                }
            }

            // A closed generic type also matches through its open definition, so List<int> counts
            // as a subclass of List<>.
            if (type.IsGenericType && !type.IsGenericTypeDefinition) {
                if (IsSubclassInternal(type.GetGenericTypeDefinition(), subType, true)) {
                    return true;
                }
            }

            // Otherwise the walk moves up the base chain. It returns false once BaseType is null,
            // which happens past object and for interfaces.
            return IsSubclassInternal(type.BaseType, subType);
        }
        
        /// <summary>
        /// Converts the enum value to primitive type.
        /// </summary>
        public static object ConvertEnumValue(Enum value) {
            if (value == null) {
                throw new ArgumentNullException("enum");
            }
            Type type = value.GetType();
            TypeCode code;
            // The underlying TypeCode is cached per enum type, so Enum.GetUnderlyingType runs once
            // per type.
            if (!cacheEnumUnderlingTypes.TryGetValue(type, out code)) {
                cacheEnumUnderlingTypes.Add(type, code = Type.GetTypeCode(Enum.GetUnderlyingType(type)));
            }
            TypeCode typeCode = code;
            IConvertible convertible = value;
            // Only byte, short, int and long underlying types are handled. An enum over sbyte,
            // ushort, uint or ulong throws NotSupportedException. For example, value 3 of an
            // int-based enum returns a boxed int 3.
            switch (typeCode) {
                case TypeCode.Byte:
                    return convertible.ToByte(CultureInfo.InvariantCulture);
                case TypeCode.Int16:
                    return convertible.ToInt16(CultureInfo.InvariantCulture);
                case TypeCode.Int32:
                    return convertible.ToInt32(CultureInfo.InvariantCulture);
                case TypeCode.Int64:
                    return convertible.ToInt64(CultureInfo.InvariantCulture);
                default:
                    throw new NotSupportedException(string.Format("Not supported enum underline type for '{0}'", type.FullName));
            }
        }
        
        /// <summary>
        /// Determines whether the specified type is enumeration. 
        /// </summary>
        public static bool IsEnum(Type type) {
            // A null type gives false instead of throwing.
            return type != null && type.IsEnum;
        }
        
        /// <summary>
        /// Determines whether the specified type is <see cref="IConvertible"/>. 
        /// </summary>
        public static bool IsConvertible(Type type) {
            bool result;
            // Results are cached per type, including false ones.
            if (!cacheConvertible.TryGetValue(type, out result)) {
                cacheConvertible.Add(type, result = IsConvertibleInternal(type));
            }
            return result;
        }
        
        /// <summary>
        /// First tests direct assignability to IConvertible, then a TypeConverter for type that can
        /// convert to IConvertible, then IConvertible's own converter accepting type.
        /// </summary>
        private static bool IsConvertibleInternal(Type type) {
            Type declType = typeof(IConvertible);
            // For example, int, string and any enum implement IConvertible and return true here.
            if (type != null && declType.IsAssignableFrom(type)) {
                return true;
            }
            
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter != null && converter.CanConvertTo(declType)) {
                return true;
            }
            
            converter = TypeDescriptor.GetConverter(declType);
            if (converter != null && converter.CanConvertFrom(type)) {
                return true;
            }
            
            if (declType.IsGenericType) {
                return true;
            }
            
            if (type.IsArray && declType.IsArray) {
                return true;
            }
            
            if (declType.IsEnum && type.IsEnum) {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Determines whether the specified type is <see cref="ISerializable"/>. 
        /// </summary>
        public static bool IsSerializable(Type type) {
            bool result;
            if (!cacheSerializable.TryGetValue(type, out result)) {
                cacheSerializable.Add(type, result = IsSerializableInternal(type));
            }
            return result;
        }
        
        /// <summary>
        /// Runs the same sequence of checks as IsConvertibleInternal, but against ISerializable.
        /// </summary>
        private static bool IsSerializableInternal(Type type) {
            Type declType = typeof(ISerializable);
            if (type != null && declType.IsAssignableFrom(type)) {
                return true;
            }

            TypeConverter converter = TypeDescriptor.GetConverter(type);
            if (converter != null && converter.CanConvertTo(declType)) {
                return true;
            }
            
            converter = TypeDescriptor.GetConverter(declType);
            if (converter != null && converter.CanConvertFrom(type)) {
                return true;
            }
            
            if (declType.IsGenericType) {
                return true;
            }
            
            if (type.IsArray && declType.IsArray) {
                return true;
            }
            
            if (declType.IsEnum && type.IsEnum) {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Determines whether the specified type is either enum or serializable.
        /// </summary>
        public static bool IsEnumOrSerializable(Type type) {
            // The enum check runs first, so enums count even when not serializable and skip the
            // serializable lookup and its caching.
            return TypeUtil.IsEnum(type) || TypeUtil.IsSerializable(type);
        }

        /// <summary>
        /// Determines whether the specified type is elementary, i.e. primmitives, enum, arrays, etc.
        /// </summary>
        public static bool IsElementary(Type t) {
            // Null, arrays, and types assignable to IList or IDictionary count as
            // elementary.
            if (t == null) {
                return true;
            }
            
            if (t.IsArray) {
                return true;
            }
            
            if (typeof(IList).IsAssignableFrom(t)) {
                return true;
            }
            
            if (typeof(IDictionary).IsAssignableFrom(t)) {
                return true;
            }
            
            if (t.IsEnum) {
                // The enum check must come before the TypeCode test. An enum's TypeCode is that of
                // its underlying integer type, so without this check enums would count as
                // elementary.
                return false;
            }
            
            // Primitives, string, decimal and DateTime have a TypeCode other than Object and count
            // as elementary; other classes and structs do not. Nothing here is cached.
            if (Type.GetTypeCode(t) != TypeCode.Object) {
                return true;
            }
            
            return false;
        }
    }

}
