// Stands in for Acr.UserDialogs: hands each dialog on to Xamarin.Forms' own dialogs of the page on top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default = 0,
        DecimalNumber = 1,
        Number = 2,
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public class PromptConfig
    {
        internal string Text;

        public string Title { get; set; }
        public bool IsCancellable { get; set; } = true;
        public InputType InputType { get; set; }
        public string CancelText { get; set; }

        public PromptConfig SetText(string text)
        {
            Text = text;
            return this;
        }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class ActionSheetConfig
    {
        internal string Title;
        internal (string Text, Action Action)? Cancel;
        internal readonly List<(string Text, Action Action)> Options = new List<(string Text, Action Action)>();

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig SetCancel(string text = null, Action action = null)
        {
            Cancel = (text ?? "Cancel", action);
            return this;
        }

        public ActionSheetConfig Add(string text, Action action = null)
        {
            Options.Add((text, action));
            return this;
        }
    }

    public interface IProgressDialog
    {
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        void Alert(AlertConfig config);
        void Alert(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<PromptResult> PromptAsync(PromptConfig config);
        void ActionSheet(ActionSheetConfig config);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
    }

    public static class UserDialogs
    {
        static IUserDialogs instance;

        public static IUserDialogs Instance
        {
            get { return instance ??= new FormsUserDialogs(); }
            set { instance = value; }
        }

        /// <summary>The text of the loading indicator while one is shown, else null (the phone prints it).</summary>
        public static string LoadingText { get; internal set; }
    }

    /// <summary>Each dialog runs on the Forms main thread, on the page on top.</summary>
    sealed class FormsUserDialogs : IUserDialogs
    {
        const string DefaultOkText = "Ok";
        const string DefaultCancelText = "Cancel";

        /// <summary>The top modal page (else MainPage), then down through the shown child pages.</summary>
        static Page TopPage()
        {
            var app = Application.Current;
            if (app == null)
                throw new InvalidOperationException("No Xamarin.Forms application is running, so no dialog can be shown.");
            var page = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;
            while (true)
            {
                Page inner = null;
                if (page is NavigationPage navigation)
                    inner = navigation.CurrentPage;
                else if (page is FlyoutPage flyout)
                    inner = flyout.Detail;
                else if (page is TabbedPage tabbed)
                    inner = tabbed.CurrentPage;
                if (inner == null)
                    break;
                page = inner;
            }
            if (page == null)
                throw new InvalidOperationException("The application shows no page, so no dialog can be shown.");
            return page;
        }

        public void Alert(AlertConfig config)
        {
            Alert(config.Message, config.Title, null);
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            Device.BeginInvokeOnMainThread(() => TopPage().DisplayAlert(title, message, okText ?? DefaultOkText));
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return Device.InvokeOnMainThreadAsync(() =>
                TopPage().DisplayAlert(title, message, okText ?? DefaultOkText, cancelText ?? DefaultCancelText));
        }

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var numeric = config.InputType == InputType.DecimalNumber || config.InputType == InputType.Number;
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var result = await TopPage().DisplayPromptAsync(
                    config.Title,
                    null,
                    DefaultOkText,
                    config.IsCancellable ? config.CancelText ?? DefaultCancelText : null,
                    null,
                    -1,
                    numeric ? Keyboard.Numeric : Keyboard.Default,
                    config.Text ?? "");
                return new PromptResult(result != null, result);
            });
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var buttons = config.Options.Select(o => o.Text).ToArray();
                var choice = await TopPage().DisplayActionSheet(config.Title, config.Cancel?.Text, null, buttons);
                if (choice == null)
                    return;
                // The tapped option is found again by its text, so when two options share a text,
                // the first one's action runs. Acr.UserDialogs runs the action of the button
                // actually tapped.
                var chosen = config.Options.FirstOrDefault(o => o.Text == choice);
                if (chosen.Text != null)
                    chosen.Action?.Invoke();
                else if (config.Cancel?.Text == choice)
                    config.Cancel?.Action?.Invoke();
            });
        }

        /// <summary>
        /// Only UserDialogs.LoadingText is set; onCancel and cancelText are ignored and nothing
        /// appears on screen. Acr.UserDialogs shows a progress dialog instead, with a cancel button
        /// that calls onCancel when one is given.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            var dialog = new ProgressDialog(title);
            if (show)
                dialog.Show();
            return dialog;
        }

        sealed class ProgressDialog : IProgressDialog
        {
            readonly string title;

            public ProgressDialog(string title)
            {
                this.title = title;
            }

            public void Show()
            {
                UserDialogs.LoadingText = title ?? "";
            }

            public void Hide()
            {
                UserDialogs.LoadingText = null;
            }
        }
    }
}
