// Stand-in for Acr.UserDialogs, which NuGet does not serve here: only the members the app calls. Nothing is drawn:
// the stand-in keeps each alert, confirm, toast and loading text it was shown (and prints it); a confirm takes its
// answer from ConfirmAnswers, and an empty queue answers the cancel button (false).
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum ToastPosition { Bottom, Top }
    public enum MaskType { Black, Clear, Gradient, None }

    public interface IProgressDialog : IDisposable { }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void Alert(AlertConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        void Toast(ToastConfig cfg);
        void Toast(string title, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsStandIn();
    }

    public class UserDialogsStandIn : IUserDialogs
    {
        public ConcurrentQueue<AlertConfig> Alerts { get; } = new ConcurrentQueue<AlertConfig>();
        public ConcurrentQueue<ConfirmConfig> Confirms { get; } = new ConcurrentQueue<ConfirmConfig>();
        public ConcurrentQueue<ToastConfig> Toasts { get; } = new ConcurrentQueue<ToastConfig>();
        public ConcurrentQueue<string> Loadings { get; } = new ConcurrentQueue<string>();
        public ConcurrentQueue<bool> ConfirmAnswers { get; } = new ConcurrentQueue<bool>();
        readonly List<ProgressDialog> abertos = new List<ProgressDialog>();

        /// <summary>Text of the newest loading dialog still open (null when none is open).</summary>
        public string LoadingText { get { lock (abertos) return abertos.Count == 0 ? null : abertos[abertos.Count - 1].Title; } }

        /// <summary>
        /// onCancel, cancelText, show and maskType are ignored, and nothing appears on screen. The
        /// library shows a progress dialog (when show is true) until it is disposed.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(this, title);
            Loadings.Enqueue(title);
            lock (abertos) abertos.Add(dialog);
            Console.WriteLine($"[Loading] {title}");
            return dialog;
        }

        public void Alert(AlertConfig config)
        {
            Alerts.Enqueue(config);
            Console.WriteLine($"[Alert] {config.Title}: {config.Message} [{config.OkText}]");
        }

        /// <summary>
        /// This completes at once and ignores cancelToken, whereas the library waits for the user's
        /// tap and cancels on the token.
        /// </summary>
        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            Confirms.Enqueue(config);
            bool answer = ConfirmAnswers.TryDequeue(out var queued) && queued;
            Console.WriteLine($"[Confirm] {config.Title}: {config.Message} [{config.OkText}/{config.CancelText}] -> {(answer ? config.OkText : config.CancelText)}");
            return Task.FromResult(answer);
        }

        public void Toast(ToastConfig cfg)
        {
            Toasts.Enqueue(cfg);
            Console.WriteLine($"[Toast] {cfg.Message} ({cfg.BackgroundColor?.Name})");
        }

        public void Toast(string title, TimeSpan? dismissTimer = null) => Toast(new ToastConfig(title) { Duration = dismissTimer ?? TimeSpan.FromSeconds(3) });

        class ProgressDialog : IProgressDialog
        {
            readonly UserDialogsStandIn owner;
            public readonly string Title;
            public ProgressDialog(UserDialogsStandIn owner, string title) { this.owner = owner; Title = title; }
            /// <summary>
            /// Dispose only drops the dialog from the open list, whereas the library hides it from
            /// the screen.
            /// </summary>
            public void Dispose() { lock (owner.abertos) owner.abertos.Remove(this); }
        }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public AlertConfig SetTitle(string title) { Title = title; return this; }
        public AlertConfig SetMessage(string message) { Message = message; return this; }
        public AlertConfig SetOkText(string text) { OkText = text; return this; }
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public string Icon { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastPosition Position { get; set; }
        public ToastConfig SetPosition(ToastPosition position) { Position = position; return this; }
        public ToastConfig SetDuration(int millis) { Duration = TimeSpan.FromMilliseconds(millis); return this; }
        public ToastConfig SetBackgroundColor(System.Drawing.Color color) { BackgroundColor = color; return this; }
        public ToastConfig SetIcon(string icon) { Icon = icon; return this; }
    }
}
