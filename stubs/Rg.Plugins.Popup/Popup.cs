// Stand-in for Rg.Plugins.Popup, written from the app's calls (not the plug-in's source).
// Keeps a stack of popup pages on the UI thread and raises events so the headless device can show them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public PopupPage()
        {
        }
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Only the Pushed event, PushAsync and PopAsync are declared here; the plug-in's interface
    /// also has Pushing, Popping and Popped events, PopAllAsync and RemovePageAsync.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        event EventHandler<PopupNavigationEventArgs> Pushed;

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        // The stack lives in a List that is only touched on the UI thread.
        private sealed class PopupNavigationImpl : IPopupNavigation
        {
            private readonly List<PopupPage> stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => stack.ToArray();

            public event EventHandler<PopupNavigationEventArgs> Pushed;

            /// <summary>
            /// Nothing is animated in this stub: animate only reaches the event arguments, whereas
            /// the plug-in plays the page's appearing animation when it is true.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                return OnUiThread(() =>
                {
                    if (page == null)
                    {
                        throw new ArgumentNullException(nameof(page));
                    }
                    if (Application.Current != null)
                    {
                        page.Parent = Application.Current;
                    }
                    stack.Add(page);
                    Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
                    ((IPageController)page).SendAppearing();
                });
            }

            public Task PopAsync(bool animate = true)
            {
                return OnUiThread(() =>
                {
                    if (stack.Count == 0)
                    {
                        throw new InvalidOperationException("No Page in PopupStack");
                    }
                    Remove(stack[stack.Count - 1]);
                });
            }

            private void Remove(PopupPage page)
            {
                stack.Remove(page);
                ((IPageController)page).SendDisappearing();
                page.Parent = null;
            }

            private static Task OnUiThread(Action action)
            {
                if (Device.IsInvokeRequired)
                {
                    return Device.InvokeOnMainThreadAsync(action);
                }
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }
        }
    }
}
