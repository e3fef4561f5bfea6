/*
 * Calls static Java methods by name, either returning a T with no arguments or passing variable
 * arguments and returning nothing.
 */
namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);
        void CallStatic(string methodName, params object[] args);
    }
}
