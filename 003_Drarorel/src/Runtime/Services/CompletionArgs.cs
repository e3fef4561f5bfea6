/*
 * Immutable pair of a service error and a typed result handed to completion code. HasError is only
 * a null check on the error, so a caller checks it before trusting Result.
 */
namespace Drarorel.Runtime.Services
{
    using Drarorel.Serialization;

    public class CompletionArgs<T> where T : ISerializable
    {
        private readonly ServiceError error;
        private readonly T result;

        public CompletionArgs(ServiceError error, T result)
        {
            this.error = error;
            this.result = result;
        }

        public ServiceError Error
        {
            get
            {
                return this.error;
            }
        }

        public T Result
        {
            get
            {
                return this.result;
            }
        }

        public bool HasError
        {
            get
            {
                return (this.error != null);
            }
        }
    }
}
