/*
 * Base for service results that carry either a payload or a typed error. The static GetFactory
 * overloads hand out instances cached per result type and error, and per message where one is
 * given, so every caller with the same key gets the same object and should treat it as shared. A
 * zero error value maps to the plain success instance. Error lookups also bump a performance
 * counter on each call, cached or not. Subclasses add their payload and call the base serializers
 * first, so the error is written and read before the payload.
 */
namespace Drarorel.Results
{
    using System;

    using Drarorel.Collections;

    using Drarorel.Net;

    using Drarorel.Diagnostics;
    using Drarorel.Runtime.Services;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    #region Result<TResult, TErrorEnum>
    public abstract class Result<TResult, TErrorEnum> : Serializable, IResult<TErrorEnum>
        where TResult : class, ISerializable, new()
        where TErrorEnum : IConvertible, IFormattable, IComparable
    {
        /// <summary>
        /// One table per closed generic type; each static constructor registers its own table with
        /// CacheUtil under the same name, and every key starts with the result type's hash code.
        /// </summary>
        private static readonly SyncTable<string, ISerializable> cache = new SyncTable<string, ISerializable>(StringComparer.Ordinal);
        protected ResultError<TErrorEnum> error;

        static Result()
        { CacheUtil.Add("fw-results", cache); }

        protected Result() { }

        public static TResult GetFactory()
        {
            // The success key is just the hash code text; error keys append a dash and the enum
            // name.
            string key = typeof(TResult).GetHashCode().ToString();
            TResult factory = (TResult)cache.GetValue(key);

            // The first call creates and stores the instance; later calls return that stored one.
            if (factory == null)
                cache.Add(key, factory = new TResult());

            return factory;
        }

        public static TResult GetFactory(TErrorEnum error, IServiceHandler handler = null)
        {
            if (Convert.ToInt16(error) == 0)
                return GetFactory();

            Type type = typeof(TResult);
            string key = type.GetHashCode() + "-" + error;
            TResult factory = (TResult)cache.GetValue(key);

            if (factory == null)
            {
                factory = new TResult();

                ((IResult<TErrorEnum>)factory).Error = new ResultError<TErrorEnum>(error);

                cache.Add(key, factory);
            }

            // The counter label is "ApplicationMethod:<method>:<error>", with "?" when there is no
            // handler or it has no request method.
            PerfCounter.Increment("responseError", string.Format("{0}:{1}:{2}", ServiceErrorType.ApplicationMethod, handler == null || !handler.HasRequestMethod ? "?" : handler.RequestHeaders.ServiceMethod, error));

            return factory;
        }

        /// <summary>
        /// The message is part of the cache key and is stored on the cached error; an empty or null
        /// message falls back to the enum name.
        /// </summary>
        public static TResult GetFactory(TErrorEnum error, string message, IServiceHandler handler = null)
        {
            if (Convert.ToInt16(error) == 0)
                return GetFactory();

            Type type = typeof(TResult);
            // A null message adds nothing after the last dash, so it shares a cache entry with an
            // empty message.
            string key = type.GetHashCode() + "-" + error + "-" + message;
            TResult factory = (TResult)cache.GetValue(key);

            if (factory == null)
            {
                factory = new TResult();

                ResultError<TErrorEnum> resultError = new ResultError<TErrorEnum>(error);
                resultError.Message = StringUtil.IsNullOrEmpty(message) ? error.ToString() : message;
                ((IResult<TErrorEnum>)factory).Error = resultError;

                cache.Add(key, factory);
            }

            PerfCounter.Increment("responseError", string.Format("{0}:{1}:{2}", ServiceErrorType.ApplicationMethod, handler == null ? "?" : handler.HasRequestMethod ? handler.RequestHeaders.ServiceMethod : "?", error));

            return factory;
        }

        #region Methods
        protected void SetError(TErrorEnum type, string message = null)
        {
            // A zero enum value clears the error instead of storing one.
            error = Convert.ToInt32(type) == 0 ? null : new ResultError<TErrorEnum>(type);

            if (error != null)
                error.Message = StringUtil.IsNullOrEmpty(message) ? type.ToString() : message;
        }
        #endregion

        #region Properties
        public ResultError<TErrorEnum> Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// Also false when an error object exists but its type converts to zero.
        /// </summary>
        public bool HasError
        { get { return error != null && Convert.ToInt64(error.Type) != 0; } }
        #endregion

        #region ISerializable
        /// <summary>
        /// Writes only the error; payload fields are left to the subclass.
        /// </summary>
        public override void Serialize(Builder builder)
        { builder.Write("error", error); }

        public override void Deserialize(Parser parser)
        { error = parser.Read<ResultError<TErrorEnum>>("error"); }
        #endregion
    }
    #endregion
}
