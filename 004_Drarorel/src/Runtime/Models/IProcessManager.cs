/*
 * Poolable manager that takes a URI and headers through SetSettings, lists menu items and
 * sub-items, and renders a menu, a header and a chosen menu, sub-menu and value.
 */
using Drarorel.Collections;
using System;
using System.Collections.Generic;

namespace Drarorel.Runtime.Models {

    public interface IProcessManager : IPoolable {
        IEnumerable<String> MenuItems { get; }
        IEnumerable<String> MenuSubItems { get; }

        TextBuilder SetSettings(Uri uri, HeaderTable headers);

        void OnRenderMenu();
        void OnRenderHeader();
        void OnRender(string menu, string subMenu, string value);
    }


}
