/*
 * RuntimeCompletion carries the outcome of an operation: a result, or a RuntimeCompletionError,
 * optionally joined by a ServiceError. The extension methods build a completion from a result or
 * an error and pass it to a handler, doing nothing when the handler is null. DispatchIfError
 * forwards the error of a completion with a different result type and returns whether it did, so a
 * caller can stop early.
 */
using System;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime {
    public static class RuntimeCompletionExt {
        public static void Dispatch<T, TErrorEnum>(this RuntimeCompletionHandler<T, TErrorEnum> value, RuntimeCompletion<T, TErrorEnum> args)
            where TErrorEnum : IConvertible, IFormattable, IComparable {
			 
            if (value != null) {
                value(args);
            }
        }

        public static void DispatchError<T, TErrorEnum>(this RuntimeCompletionHandler<T, TErrorEnum> value, Exception ex, string message = null)
            where TErrorEnum : IConvertible, IFormattable, IComparable {
            if (value != null) {
                // The constant is cast through object, and unboxing succeeds only when TErrorEnum
                // is int or an int-based enum, throwing InvalidCastException otherwise; the
                // constructor used here sets the error message to the code's ToString().
                value(new RuntimeCompletion<T, TErrorEnum>((TErrorEnum)(object)3, ex));
            }
        }

        public static void DispatchError<T, TErrorEnum>(this RuntimeCompletionHandler<T, TErrorEnum> value, Exception ex, TErrorEnum error, string message = null)
            where TErrorEnum : IConvertible, IFormattable, IComparable {
            if (value != null) {
                value(new RuntimeCompletion<T, TErrorEnum>(error, ex));
            }
        }

        public static void DispatchError<T, TErrorEnum>(this RuntimeCompletionHandler<T, TErrorEnum> value, RuntimeCompletionError<TErrorEnum> other)
            where TErrorEnum : IConvertible, IFormattable, IComparable {
            if (value != null) {
                value(new RuntimeCompletion<T, TErrorEnum>(other));
            }
        }

        public static bool DispatchIfError<T, T2, TErrorEnum>(this RuntimeCompletionHandler<T, TErrorEnum> value, RuntimeCompletion<T2, TErrorEnum> other)
            where TErrorEnum : IConvertible, IFormattable, IComparable {
            // Returns true whenever other has an error, even with a null handler, so 'if
            // (handler.DispatchIfError(inner)) return;' stops the caller either way.
            if (other.HasRuntimeError) {
                if (value != null) {
                    value(new RuntimeCompletion<T, TErrorEnum>(other.RuntimeError));
                }
                return true;
            }
            return false;
        }

        public static void DispatchSuccess<T, TErrorEnum>(this RuntimeCompletionHandler<T, TErrorEnum> value, T result)
            where TErrorEnum : IConvertible, IFormattable, IComparable {
            if (value != null) {
                value(new RuntimeCompletion<T, TErrorEnum>(result));
            }
        }
    }

    public class RuntimeCompletion<T, TErrorEnum> where TErrorEnum : IConvertible, IFormattable, IComparable {
        T result;
        RuntimeCompletionError<TErrorEnum> runtimeError;
        ServiceError serviceError;

        public RuntimeCompletion (T result) {
            this.result = result;
        }

        public RuntimeCompletion(TErrorEnum errorCode, string message) {
            // Status code 0 and no exception.
            this.runtimeError = new RuntimeCompletionError<TErrorEnum>(errorCode, null, 0, message);
        }

        public RuntimeCompletion(TErrorEnum errorCode, string message, int statusCode) {
            this.runtimeError = new RuntimeCompletionError<TErrorEnum>(errorCode, null, statusCode, message);
        }

        public RuntimeCompletion(TErrorEnum errorCode, Exception ex, string message) {
            this.runtimeError = new RuntimeCompletionError<TErrorEnum>(errorCode, ex, 0, message);
        }

		/// <summary>
		/// The (Exception) cast selects the Exception overload; a bare null would be ambiguous with
		/// the string overload.
		/// </summary>
		public RuntimeCompletion(TErrorEnum errorCode): this(errorCode, (Exception)null) {
        }

        public RuntimeCompletion(TErrorEnum errorCode, Exception ex) {
            // The message is the error code's ToString().
            this.runtimeError = new RuntimeCompletionError<TErrorEnum>(errorCode, ex, 0, errorCode.ToString());
        }

        public RuntimeCompletion(RuntimeCompletionError<TErrorEnum> runtimeError) {
            this.runtimeError = runtimeError;
        }

        public RuntimeCompletion(ServiceError serviceError, TErrorEnum errorCode, string message) {
            this.serviceError = serviceError;
            this.runtimeError = new RuntimeCompletionError<TErrorEnum>(errorCode, null, 0, message);
        }

        public RuntimeCompletion(ServiceError serviceError, RuntimeCompletionError<TErrorEnum> runtimeError) {
			this.serviceError = serviceError;
			this.runtimeError = runtimeError;
		}
		
        public T Result { get { return result; } }

        /// <summary>
        /// For a non-nullable value type T this is true even for default(T), since such a value
        /// never equals null.
        /// </summary>
        public bool HasResult { get { return this.result != null; } }

        /// <summary>
        /// Decided by runtimeError alone, so passing null as the RuntimeCompletionError to the
        /// ServiceError constructor gives HasServiceError true with HasRuntimeError false.
        /// </summary>
        public bool HasRuntimeError { get { return this.runtimeError != null; } }

        public RuntimeCompletionError<TErrorEnum> RuntimeError { get { return this.runtimeError; } }
		
        /// <summary>
        /// When there is no runtime error this is default(TErrorEnum), the zero value for an enum.
        /// </summary>
        public TErrorEnum RuntimeErrorType { get { return this.runtimeError == null ? default(TErrorEnum) : this.runtimeError.Type; } }

        public bool HasServiceError { get { return this.serviceError != null; } }
		
        public ServiceError ServiceError { get { return this.serviceError; } }

        public string ToLogMessage () {
			// The return inside using evaluates ToString before the TextBuilder is disposed.
			using (var sb = InstanceProvider.Get<TextBuilder>()) {
				if (this.runtimeError != null) {
					sb.Append("RuntimeError: ").Append(this.runtimeError.ToLogMessage());
					sb.AppendLine();
				}
				if (this.serviceError != null) {
					sb.Append("ServiceError: ").Append(this.serviceError.ToLogMessage());
					sb.AppendLine();
				}
				// Each part present adds a labeled line, in the order runtime error, service
				// error, result.
				if (this.result != null) {
					sb.Append("Result: ").Append(this.result.ToString());
					sb.AppendLine();
				}
				return sb.ToString();
			}
		}
    }
}
