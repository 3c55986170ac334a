/*
 * Abstracts opening the keyboard test window on a given view manager.
 */
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces;

public interface IViewService
{
    void ShowKeyboardTestWindow(IViewManager viewManager);
}
