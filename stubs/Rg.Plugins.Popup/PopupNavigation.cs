// Stand-in for the Rg.Plugins.Popup package, written for this app (members the app uses only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// The one popup stack of the app. The last page of <see cref="PopupStack"/> is the one on top.
    /// Whoever draws the screen reads the stack and listens to <see cref="PopupStackChanged"/>.
    /// </summary>
    public sealed class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly object gate = new object();
        private readonly List<PopupPage> stack = new List<PopupPage>();
        // Pages whose Parent this stack set on push, so pop only undoes its own change.
        private readonly HashSet<PopupPage> parentedHere = new HashSet<PopupPage>();

        private PopupNavigation()
        {
        }

        /// <summary>Raised after every push and pop.</summary>
        public event EventHandler PopupStackChanged;

        /// <summary>A copy of the stack, bottom first.</summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (gate)
                {
                    return stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(page)));
            }

            return OnMainThread(() =>
            {
                lock (gate)
                {
                    if (stack.Contains(page))
                    {
                        throw new InvalidOperationException("This popup page is already on the popup stack.");
                    }
                    stack.Add(page);
                }

                // With the application as parent, DynamicResource and app styles reach the popup.
                Application app = Application.Current;
                if (app != null && page.Parent == null)
                {
                    page.Parent = app;
                    lock (gate)
                    {
                        parentedHere.Add(page);
                    }
                }

                try
                {
                    page.SendAppearing();
                }
                finally
                {
                    PopupStackChanged?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage page;
                bool unparent;
                lock (gate)
                {
                    page = stack.LastOrDefault();
                    if (page == null)
                    {
                        throw new InvalidOperationException("There is no page on the popup stack.");
                    }
                    stack.RemoveAt(stack.Count - 1);
                    unparent = parentedHere.Remove(page);
                }

                try
                {
                    page.SendDisappearing();
                }
                finally
                {
                    if (unparent && page.Parent == Application.Current)
                    {
                        page.Parent = null;
                    }
                    PopupStackChanged?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        // Stack changes happen on the UI thread, as page events and drawing expect; callers from
        // other threads get a task that ends when the change is done. Without platform services
        // (no Forms.Init) the change runs on the calling thread.
        private static Task OnMainThread(Action action)
        {
            bool invokeRequired;
            try
            {
                invokeRequired = Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                invokeRequired = false;
            }

            if (invokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }

            try
            {
                action();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }
    }
}
