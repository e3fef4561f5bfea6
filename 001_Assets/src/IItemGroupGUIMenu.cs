using System;

/// <summary>
/// A GUI group (bar or menu) whose menus open one at a time.
/// </summary>
public interface IItemGroupGUIMenu
{
    event Action<BaseMediator> OnOpenMenu;
    void CloseMenus();
}
