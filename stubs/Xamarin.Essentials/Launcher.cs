// Stands in for Xamarin.Essentials.Launcher and OpenFileRequest: opening a file in another app is recorded (EssentialsStandIn.OpenedFiles).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class OpenFileRequest
    {
        public OpenFileRequest(string title, FileBase file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; set; }

        public FileBase File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (request.File == null || !File.Exists(request.File.FullPath))
                throw new FileNotFoundException("The file to open does not exist.", request.File?.FullPath);
            if (EssentialsStandIn.UnopenableExtensions.Contains(Path.GetExtension(request.File.FullPath)))
                throw new NotSupportedException("No app of this phone opens this kind of file.");

            // Only records the request, whereas Xamarin.Essentials hands the file to another app
            // to open.
            EssentialsStandIn.Record(request);
            return Task.CompletedTask;
        }
    }
}
