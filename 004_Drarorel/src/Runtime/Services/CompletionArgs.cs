/*
 * An immutable pair of a service error and a serializable result. HasError is true whenever an
 * error is present, whatever the result.
 */
namespace Drarorel.Runtime.Services
{
    public class CompletionArgs<T> where T : Drarorel.Serialization.ISerializable
    {
        private readonly ServiceError error;
        private readonly T result;

        public CompletionArgs(ServiceError error, T result) {
            this.error = error;
            this.result = result;
        }

        public ServiceError Error {
            get { return error; }
        }

        public T Result {
            get { return result; }
        }

        public bool HasError {
            get { return error != null; }
        }
    }
}
