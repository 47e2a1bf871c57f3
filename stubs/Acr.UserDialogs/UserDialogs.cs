// Stand-in for the Acr.UserDialogs package: dialogs print a line, are recorded in UserDialogs.Shown,
// and are answered from UserDialogs.Answers (empty queue: the user cancels).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);

        void HideLoading();

        void Alert(string message, string title = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        Task<PromptResult> PromptAsync(PromptConfig config);
    }

    public class PromptConfig
    {
        public string Title { get; set; }

        public string OkText { get; set; }

        public bool IsCancellable { get; set; } = true;

        public InputType InputType { get; set; }
    }

    public enum InputType
    {
        Default,
        Password,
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

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        public static List<string> Shown { get; } = new List<string>();
    }

    internal class ConsoleUserDialogs : IUserDialogs
    {
        public void ShowLoading(string title = null) => Show("loading: " + title);

        public void HideLoading() => Show("loading hidden");

        /// <summary>
        /// The title is dropped here. The library's alert shows it above the message.
        /// </summary>
        public void Alert(string message, string title = null) => Show("alert: " + message);

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            Show("action sheet: " + title, $"action sheet {title}: {string.Join(" | ", buttons ?? Array.Empty<string>())}");
            var answer = UserDialogs.Answers.TryDequeue(out var given) ? given : cancel;
            Console.WriteLine("[dialog] answer: " + answer);
            return Task.FromResult(answer);
        }

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            // OkText, IsCancellable and InputType are not used, so an empty queue still cancels
            // when IsCancellable is false. The library's prompt has no cancel button in that case.
            Show("prompt: " + config.Title);
            var ok = UserDialogs.Answers.TryDequeue(out var answer);
            Console.WriteLine(ok ? "[dialog] answer: " + answer : "[dialog] cancelled");
            return Task.FromResult(new PromptResult(ok, answer));
        }

        private static void Show(string shown, string line = null)
        {
            Console.WriteLine("[dialog] " + (line ?? shown));
            lock (UserDialogs.Shown)
            {
                UserDialogs.Shown.Add(shown);
            }
        }
    }
}
