// Stands in for Xamarin.Essentials.FilePicker and MediaPicker: the file the user picks or the photo the camera takes is chosen by the host (EssentialsStandIn).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        /// <summary>EssentialsStandIn.PickedFile, or null when it is null (the user cancelled).</summary>
        public static Task<FileResult> PickAsync()
        {
            string path = EssentialsStandIn.PickedFile;
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }

    public static class MediaPicker
    {
        static int shots;

        /// <summary>A new copy of EssentialsStandIn.CameraPhoto, or null when it is null (the user cancelled).</summary>
        public static Task<FileResult> CapturePhotoAsync()
        {
            string source = EssentialsStandIn.CameraPhoto;
            if (source == null)
                return Task.FromResult<FileResult>(null);

            string folder = Path.Combine(EssentialsStandIn.StorageFolder, "camera");
            Directory.CreateDirectory(folder);
            string name = $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}_{Interlocked.Increment(ref shots)}{Path.GetExtension(source)}";
            string target = Path.Combine(folder, name);
            File.Copy(source, target, true);
            return Task.FromResult(new FileResult(target));
        }
    }
}
