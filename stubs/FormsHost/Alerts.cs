// Stands in for the phone's dialogs: DisplayAlert, DisplayActionSheet and DisplayPromptAsync are recorded and answered from queues (by default the user accepts).
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    public enum DialogKind
    {
        Alert,
        ActionSheet,
        Prompt,
    }

    /// <summary>A dialog the user saw, and the answer given.</summary>
    public sealed class ShownDialog
    {
        public DialogKind Kind { get; internal set; }
        public Page Page { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public string Accept { get; internal set; }
        public string Cancel { get; internal set; }
        public string Destruction { get; internal set; }
        public IReadOnlyList<string> Buttons { get; internal set; } = Array.Empty<string>();
        public string InitialValue { get; internal set; }

        /// <summary>bool for an alert (true = Accept), the button text for an action sheet, the text typed for a prompt (null = cancelled).</summary>
        public object Answer { get; internal set; }

        public override string ToString() => $"{Kind} \"{Title}\": {Message} -> {Answer ?? "null"}";
    }

    internal static class DialogCenter
    {
        static readonly object Gate = new object();
        static readonly object Subscriber = new object();
        static readonly List<ShownDialog> shown = new List<ShownDialog>();
        static readonly Queue<bool> alertAnswers = new Queue<bool>();
        static readonly Queue<string> sheetAnswers = new Queue<string>();
        static readonly Queue<string> promptAnswers = new Queue<string>();

        public static IReadOnlyList<ShownDialog> Shown
        {
            get { lock (Gate) return shown.ToArray(); }
        }

        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, OnActionSheet);
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, OnPrompt);
        }

        public static void QueueAlert(bool accept) { lock (Gate) alertAnswers.Enqueue(accept); }

        public static void QueueActionSheet(string button) { lock (Gate) sheetAnswers.Enqueue(button); }

        public static void QueuePrompt(string text) { lock (Gate) promptAnswers.Enqueue(text); }

        public static void Clear()
        {
            lock (Gate)
            {
                shown.Clear();
                alertAnswers.Clear();
                sheetAnswers.Clear();
                promptAnswers.Clear();
            }
        }

        // An alert with only a cancel button takes no queued answer.
        static void OnAlert(Page page, AlertArguments args)
        {
            bool answer = false;
            if (args.Accept != null)
            {
                // Xamarin.Forms platforms show the alert and wait for a tap, but this stub answers
                // at once: the next queued answer, or true (Accept) when nothing is queued.
                lock (Gate)
                    answer = alertAnswers.Count > 0 ? alertAnswers.Dequeue() : true;
            }
            Record(new ShownDialog
            {
                Kind = DialogKind.Alert, Page = page, Title = args.Title, Message = args.Message,
                Accept = args.Accept, Cancel = args.Cancel, Answer = answer,
            });
            Device.BeginInvokeOnMainThread(() => args.SetResult(answer));
        }

        static void OnActionSheet(Page page, ActionSheetArguments args)
        {
            string[] buttons = (args.Buttons ?? Enumerable.Empty<string>()).ToArray();
            string answer;
            // With nothing queued, this picks the first button, or Cancel when there are no
            // buttons; the destruction button is never picked by default.
            lock (Gate)
                answer = sheetAnswers.Count > 0 ? sheetAnswers.Dequeue() : buttons.FirstOrDefault() ?? args.Cancel;
            Record(new ShownDialog
            {
                Kind = DialogKind.ActionSheet, Page = page, Title = args.Title, Cancel = args.Cancel,
                Destruction = args.Destruction, Buttons = buttons, Answer = answer,
            });
            Device.BeginInvokeOnMainThread(() => args.SetResult(answer));
        }

        static void OnPrompt(Page page, PromptArguments args)
        {
            string answer;
            // With nothing queued, the prompt returns its initial value, as if the user pressed
            // Accept without typing.
            lock (Gate)
                answer = promptAnswers.Count > 0 ? promptAnswers.Dequeue() : args.InitialValue;
            Record(new ShownDialog
            {
                Kind = DialogKind.Prompt, Page = page, Title = args.Title, Message = args.Message,
                Accept = args.Accept, Cancel = args.Cancel, InitialValue = args.InitialValue, Answer = answer,
            });
            Device.BeginInvokeOnMainThread(() => args.SetResult(answer));
        }

        static void Record(ShownDialog dialog)
        {
            lock (Gate)
                shown.Add(dialog);
            Host.Trace?.Invoke($"[dialog] {dialog}");
        }
    }
}
