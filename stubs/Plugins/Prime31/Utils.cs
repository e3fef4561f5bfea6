// Stands in for Prime31's plugin helpers (Prime31.Utils): logging of the objects the store hands
// back.
using System.Collections;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        /// <summary>
        /// Writes the object to the log; a list is written one item a line.
        /// </summary>
        public static void logObject(object obj)
        {
            var list = obj as IEnumerable;
            if (list == null || obj is string)
            {
                Debug.Log(obj);
                return;
            }
            foreach (var item in list)
            {
                Debug.Log(item);
            }
        }
    }
}
