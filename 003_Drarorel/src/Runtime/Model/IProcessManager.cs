/*
 * Text page renderer. SetBuilder takes a TextBuilder, a Uri and headers. OnRenderHeader and
 * OnRender draw output for the selected menu, submenu and input value, while MenuItems and
 * MenuSubItems list the menu names.
 */
using Drarorel.Collections;
using System.Collections.Generic;

namespace Drarorel.Runtime.Model
{
    public interface IProcessManager
    {
        void Dispose();

        IEnumerable<string> MenuItems { get; }
        IEnumerable<string> MenuSubItems { get; }

        void SetBuilder(TextBuilder builder, System.Uri uri, HeaderTable headers);
        void OnRenderHeader();
        void OnRender(string selectMenu, string selectSubMenu, string inputValue);
    }
}
