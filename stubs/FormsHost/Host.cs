// Stands in for the phone and the Android head around the shared Forms code: start-up, the UI thread, dialogs, pickers and the page shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// Call <see cref="Init"/> first (before any app type is touched: the app reads
    /// Device.RuntimePlatform in static initializers); it is idempotent and cheap. Then
    /// <see cref="RegisterPlatformServices"/>, the app's own set-up, and <see cref="Start"/>.
    /// Drive the app on the UI thread with <see cref="Run(Func{Task}, TimeSpan?)"/> and <see cref="Invoke(Action, TimeSpan?)"/>.
    /// </summary>
    public static class Host
    {
        static readonly object Gate = new object();
        static readonly List<Assembly> appAssemblies = new List<Assembly>();
        static readonly List<Exception> unhandled = new List<Exception>();
        static readonly List<Uri> openedUris = new List<Uri>();
        static UiThread ui;
        static bool platformServicesRegistered;

        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(30);

        /// <summary>Optional: receives a line for each page shown and each dialog.</summary>
        public static Action<string> Trace { get; set; }

        /// <summary>
        /// Sets Device.PlatformServices (RuntimePlatform "GTK", the UI thread), Device.Info, the
        /// system resources that Application needs, and the dialog answers. The assemblies given
        /// (the app's) are added to those Device.GetAssemblies() returns, with their references.
        /// </summary>
        public static void Init(params Assembly[] assemblies)
        {
            lock (Gate)
            {
                foreach (Assembly assembly in assemblies ?? Array.Empty<Assembly>())
                {
                    if (assembly != null && !appAssemblies.Contains(assembly))
                        appAssemblies.Add(assembly);
                }
                if (ui != null)
                    return;

                ui = new UiThread(ReportUnhandled);
                Device.PlatformServices = new HostPlatformServices(ui);
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(Array.Empty<string>());
                DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
                DialogCenter.Subscribe();
            }
        }

        /// <summary>
        /// The Android head's own registrations (its ILoggerService, with
        /// DependencyService.Register) go in <paramref name="register"/>. It runs once per process,
        /// on the UI thread; later calls are ignored, so every test may call it.
        /// </summary>
        public static void RegisterPlatformServices(Action register)
        {
            Init();
            lock (Gate)
            {
                if (platformServicesRegistered)
                    return;
                platformServicesRegistered = true;
            }
            Invoke(register);
        }

        /// <summary>
        /// What LoadApplication does: on the UI thread, drops the popups and page of a previous
        /// start, creates the app (Application.Current), sends it Start, then Appearing to its
        /// main page. From then on the pages get Appearing and Disappearing as they come and go.
        /// </summary>
        public static Application Start(Func<Application> createApp)
        {
            Init();
            return Invoke(() =>
            {
                PageLifecycle.Detach();
                foreach (PopupPage popup in PopupNavigation.Instance.PopupStack.Reverse())
                    PopupNavigation.Instance.RemovePageAsync(popup, false).GetAwaiter().GetResult();

                Application app = createApp();
                Application.Current = app;
                PageLifecycle.Attach(app);
                app.SendStart();
                PageLifecycle.Refresh();
                return app;
            });
        }

        // ---- The UI thread ----

        public static bool IsOnUiThread => ui != null && ui.IsCurrent;

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits until its Task ends; rethrows its exception.</summary>
        public static void Run(Func<Task> action, TimeSpan? timeout = null) =>
            Wait(RunAsync(action), timeout);

        public static T Run<T>(Func<Task<T>> action, TimeSpan? timeout = null)
        {
            Task<T> task = RunAsync(action);
            Wait(task, timeout);
            return task.Result;
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread; the Task ends when its Task ends.</summary>
        public static Task RunAsync(Func<Task> action) =>
            RunAsync(async () => { await action(); return true; });

        public static Task<T> RunAsync<T>(Func<Task<T>> action)
        {
            Init();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            ui.Post(async _ =>
            {
                try
                {
                    done.TrySetResult(await action());
                }
                catch (Exception e)
                {
                    done.TrySetException(e);
                }
            }, null);
            return done.Task;
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it.</summary>
        public static void Invoke(Action action, TimeSpan? timeout = null) =>
            Invoke(() => { action(); return true; }, timeout);

        public static T Invoke<T>(Func<T> action, TimeSpan? timeout = null)
        {
            Init();
            if (ui.IsCurrent)
                return action();
            return Run(() => Task.FromResult(action()), timeout);
        }

        /// <summary>Waits until nothing is queued or running on the UI thread (work awaiting the network is not counted).</summary>
        public static void WaitIdle(TimeSpan? timeout = null)
        {
            Init();
            WaitUntil(() => ui.Pending <= 1, timeout);
        }

        /// <summary>Checks <paramref name="condition"/> on the UI thread every 20 ms until it is true.</summary>
        public static void WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
        {
            DateTime end = DateTime.UtcNow + (timeout ?? DefaultTimeout);
            while (!Invoke(condition, timeout))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("The condition did not come true in time. " + Situation());
                Thread.Sleep(20);
            }
        }

        static void Wait(Task task, TimeSpan? timeout)
        {
            if (IsOnUiThread)
                throw new InvalidOperationException("Host.Run would wait for the UI thread on the UI thread itself; await instead.");
            bool ended;
            try
            {
                ended = task.Wait(timeout ?? DefaultTimeout);
            }
            catch (AggregateException)
            {
                ended = true;
            }
            if (!ended)
                throw new TimeoutException("The UI work did not end in time. " + Situation());
            task.GetAwaiter().GetResult();
        }

        static string Situation()
        {
            string popups = string.Join(", ", PopupNavigation.Instance.PopupStack.Select(p => p.GetType().Name));
            string dialogs = string.Join(" | ", DialogCenter.Shown.Reverse().Take(3));
            return $"Shown page: {PageLifecycle.ShownPage?.GetType().Name ?? "none"}; popups: [{popups}]; last dialogs: [{dialogs}]; unhandled: {UnhandledExceptions.Count}.";
        }

        /// <summary>Exceptions that escaped work on the UI thread (an async void handler that threw, for example); on a phone each would crash the app.</summary>
        public static IReadOnlyList<Exception> UnhandledExceptions
        {
            get { lock (Gate) return unhandled.ToArray(); }
        }

        internal static void ReportUnhandled(Exception e)
        {
            lock (Gate)
                unhandled.Add(e);
            Console.Error.WriteLine($"[FormsHost] unhandled exception on the UI thread: {e}");
        }

        // ---- What the user sees ----

        /// <summary>The page shown under any popups: the top modal page or the main page, down to its current page.</summary>
        public static Page ShownPage => PageLifecycle.ShownPage;

        /// <summary>Rg popups shown, bottom first.</summary>
        public static IReadOnlyList<PopupPage> Popups => PopupNavigation.Instance.PopupStack;

        public static PopupPage TopPopup => Popups.LastOrDefault();

        /// <summary>Every DisplayAlert, DisplayActionSheet and DisplayPromptAsync shown, oldest first, with its answer.</summary>
        public static IReadOnlyList<ShownDialog> Dialogs => DialogCenter.Shown;

        public static ShownDialog LastDialog => Dialogs.LastOrDefault();

        /// <summary>The answer to the next DisplayAlert that has an accept button (else: accept). One-button alerts take no answer.</summary>
        public static void AnswerAlert(bool accept) => DialogCenter.QueueAlert(accept);

        /// <summary>The button chosen in the next DisplayActionSheet (else: its first button).</summary>
        public static void AnswerActionSheet(string button) => DialogCenter.QueueActionSheet(button);

        /// <summary>The text typed in the next DisplayPromptAsync, null = cancelled (else: its initial value).</summary>
        public static void AnswerPrompt(string text) => DialogCenter.QueuePrompt(text);

        /// <summary>Forgets the dialogs shown and the answers still queued.</summary>
        public static void ClearDialogs() => DialogCenter.Clear();

        // ---- The device (Xamarin.Essentials stand-in) ----

        /// <summary>The file the user picks in FilePicker.PickAsync; null = cancelled.</summary>
        public static string PickedFile
        {
            get => EssentialsStandIn.PickedFile;
            set => EssentialsStandIn.PickedFile = value;
        }

        /// <summary>The picture the camera takes (copied to a new file per shot); null = cancelled.</summary>
        public static string CameraPhoto
        {
            get => EssentialsStandIn.CameraPhoto;
            set => EssentialsStandIn.CameraPhoto = value;
        }

        /// <summary>Where SecureStorage and the camera keep their files.</summary>
        public static string StorageFolder
        {
            get => EssentialsStandIn.StorageFolder;
            set => EssentialsStandIn.StorageFolder = value;
        }

        public static IReadOnlyList<OpenFileRequest> OpenedFiles => EssentialsStandIn.OpenedFiles;

        public static IReadOnlyList<EmailMessage> SentEmails => EssentialsStandIn.SentEmails;

        /// <summary>Uris given to Device.OpenUri.</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get { lock (Gate) return openedUris.ToArray(); }
        }

        internal static void RecordOpenedUri(Uri uri)
        {
            lock (Gate)
                openedUris.Add(uri);
        }

        /// <summary>Set when the app asks to quit (Application.Quit).</summary>
        public static bool QuitRequested { get; internal set; }

        // ---- Assemblies for Device.GetAssemblies ----

        static readonly Dictionary<Assembly, Assembly[]> referenced = new Dictionary<Assembly, Assembly[]>();

        internal static Assembly[] AllAssemblies()
        {
            var all = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            lock (Gate)
            {
                foreach (Assembly assembly in appAssemblies)
                {
                    if (!referenced.TryGetValue(assembly, out Assembly[] refs))
                    {
                        refs = assembly.GetReferencedAssemblies().Select(TryLoad).Where(a => a != null).ToArray();
                        referenced[assembly] = refs;
                    }
                    all.Add(assembly);
                    all.AddRange(refs);
                }
            }
            return all.Distinct().ToArray();
        }

        static Assembly TryLoad(AssemblyName name)
        {
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
