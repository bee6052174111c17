// Stands in for the phone behind Xamarin.Essentials: where its files live, what the user picks or shoots, and what the app asked to open or mail.
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>Set and read by the host stand-in and by tests; the app never touches it.</summary>
    public static class EssentialsStandIn
    {
        static readonly object Gate = new object();
        static readonly List<OpenFileRequest> openedFiles = new List<OpenFileRequest>();
        static readonly List<EmailMessage> sentEmails = new List<EmailMessage>();
        static string storageFolder;

        /// <summary>
        /// The folder holding SecureStorage's file and the camera's photos. Defaults to
        /// LocalApplicationData (or the temp folder)/Xamarin.Essentials.StandIn.
        /// </summary>
        public static string StorageFolder
        {
            get
            {
                lock (Gate)
                {
                    if (storageFolder == null)
                    {
                        string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        if (string.IsNullOrEmpty(root))
                            root = Path.GetTempPath();
                        storageFolder = Path.Combine(root, "Xamarin.Essentials.StandIn");
                    }
                    Directory.CreateDirectory(storageFolder);
                    return storageFolder;
                }
            }
            set
            {
                lock (Gate)
                    storageFolder = value;
            }
        }

        /// <summary>The file the user picks in FilePicker.PickAsync; null = the user cancels.</summary>
        public static string PickedFile { get; set; }

        /// <summary>
        /// The picture the camera takes in MediaPicker.CapturePhotoAsync (copied to a new file in
        /// StorageFolder/camera for each shot, as a camera makes a new file); null = the user cancels.
        /// </summary>
        public static string CameraPhoto { get; set; }

        /// <summary>The screen MainDisplayInfo reports: 2400 px high at density 3 unless set.</summary>
        public static DisplayInfo Display { get; set; } = new DisplayInfo(2400, 3);

        /// <summary>What DeviceInfo.Platform reports: Unknown (the host is no phone) unless set.</summary>
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Unknown;

        /// <summary>
        /// The file extensions (".dwg", ...) that no app of the phone opens: Launcher.OpenAsync
        /// throws for them, as it does on a phone.
        /// </summary>
        public static ISet<string> UnopenableExtensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Every Launcher.OpenAsync(OpenFileRequest) so far, oldest first.</summary>
        public static IReadOnlyList<OpenFileRequest> OpenedFiles
        {
            get { lock (Gate) return openedFiles.ToArray(); }
        }

        /// <summary>Every Email.ComposeAsync so far, oldest first.</summary>
        public static IReadOnlyList<EmailMessage> SentEmails
        {
            get { lock (Gate) return sentEmails.ToArray(); }
        }

        /// <summary>Forgets the files opened and the mails composed.</summary>
        public static void ClearRecords()
        {
            lock (Gate)
            {
                openedFiles.Clear();
                sentEmails.Clear();
            }
        }

        internal static void Record(OpenFileRequest request)
        {
            lock (Gate)
                openedFiles.Add(request);
        }

        internal static void Record(EmailMessage message)
        {
            lock (Gate)
                sentEmails.Add(message);
        }
    }
}
