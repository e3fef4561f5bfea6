/*
 * Shared empty result object; Instance returns the one instance created when the class
 * initializes.
 */
namespace Drarorel.Runtime {
    public class VoidResult {
        public VoidResult() {
        }

        public static VoidResult Instance {
            get { return instance; }
        }
        static VoidResult instance = new VoidResult();
    }
}
