/*
 * Base for service results carrying an optional typed error, with the derived type passed as
 * TResult so static factories can create it. Each closed generic type has its own static cache,
 * which it passes to CacheUtil.Add under the name __app_results. Factories hand out cached shared
 * instances keyed by the type's hash code plus error and message, so changing a returned object
 * changes it for later callers. An error whose value converts to zero means success and gives the
 * plain instance, and each non-zero factory call bumps the resultError performance counter.
 */
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Serialization;
using Drarorel.Utilities;

using System;

// ReSharper disable once CheckNamespace
namespace Drarorel.Results
{
    public abstract class Result<TResult, TErrorEnum> : Serializable, IResult<TErrorEnum>
        where TErrorEnum : IConvertible, IFormattable, IComparable
        where TResult : class, ISerializable, new()
    {
        private static readonly SyncTable<String, ISerializable> cache;
        protected ResultError<TErrorEnum> error;

        protected Result() { }

        static Result()
        {
            // Runs once for each closed generic type, before its first static use.
            CacheUtil.Add("__app_results", Result<TResult, TErrorEnum>.cache = new SyncTable<string, ISerializable>(StringComparer.Ordinal));
        }

        public static TResult GetFactory()
        {
            // The success key is just the type's hash code in text form.
            String key = typeof(TResult).GetHashCode().ToString();
            TResult value = (TResult)Result<TResult, TErrorEnum>.cache.GetValue(key);
            // The first call creates and caches a default instance; later calls get that same
            // object.
            if (value == null) Result<TResult, TErrorEnum>.cache.Add(key, value = new TResult());
            return value;
        }

        public static TResult GetFactory(TErrorEnum error, IServiceHandler handler = null)
        {
            if (Convert.ToInt16(error) == 0)
                return Result<TResult, TErrorEnum>.GetFactory();

            Type type = typeof(TResult);
            // Key is the type hash, a dash and the error's text, so each error value has its own
            // shared instance.
            String key = type.GetHashCode() + "-" + error;
            TResult value = (TResult)Result<TResult, TErrorEnum>.cache.GetValue(key);
            if (value == null)
            {
                value = new TResult();
                (value as IResult<TErrorEnum>).Error = new ResultError<TErrorEnum>(error);
                Result<TResult, TErrorEnum>.cache.Add(key, value);
            }

            // Counter label is method:error, with ? when no handler is given or it has no request
            // method.
            Diagnostics.PerfCounter.Increment("resultError", String.Concat(handler != null && handler.HasRequestMethod ? handler.RequestHeaders.ServiceMethod : "?", ':', error), 1);
            return value;
        }

        /// <summary>
        /// message is part of the cache key, and the cached error carries it as its message (the
        /// enum's name when message is empty).
        /// </summary>
        public static TResult GetFactory(TErrorEnum error, string message, IServiceHandler handler = null)
        {
            if (Convert.ToInt16(error) == 0)
                return Result<TResult, TErrorEnum>.GetFactory();

            Type type = typeof(TResult);
            String key = type.GetHashCode() + "-" + error + "-" + message;
            TResult value = (TResult)Result<TResult, TErrorEnum>.cache.GetValue(key);
            if (value == null)
            {
                value = new TResult();
                (value as IResult<TErrorEnum>).Error = new ResultError<TErrorEnum>(error) { Message = !StringUtil.IsNullOrEmpty(message) ? message : error.ToString() };
                Result<TResult, TErrorEnum>.cache.Add(key, value);
            }

            Diagnostics.PerfCounter.Increment("resultError", String.Concat(handler != null ? (handler.HasRequestMethod ? handler.RequestHeaders.ServiceMethod : "?") : "?", ':', error), 1);
            return value;
        }

        public ResultError<TErrorEnum> Error
        {
            get { return this.error; }
            set { this.error = value; }
        }

        /// <summary>
        /// True only when an error is present and its type converts to a non-zero number.
        /// </summary>
        public bool HasError { get { return this.error != null && Convert.ToInt64(this.error.Type) != 0; } }

        protected void SetError(TErrorEnum type, string message = null)
        {
            // A zero type clears the error; otherwise the message falls back to the enum's text
            // when none is given.
            this.error = Convert.ToInt32(type) != 0 ? new ResultError<TErrorEnum>(type) : null;
            if (this.error != null) this.error.Message = !StringUtil.IsNullOrEmpty(message) ? message : type.ToString();
        }

        public override void Serialize(Builder builder)
        {
            // Written as null when there is no error.
            builder.Write("error", this.error);
        }

        public override void Deserialize(Parser parser)
        {
            this.error = parser.Read<ResultError<TErrorEnum>>("error");
        }
    }
}
