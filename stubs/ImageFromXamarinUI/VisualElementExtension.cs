// Stand-in for ImageFromXamarinUI, which NuGet does not serve here. With no renderer here there are no pixels to
// capture, so a capture is a blank 1x1 white PNG.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ImageFromXamarinUI
{
    public static class VisualElementExtension
    {
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public static Task<Stream> CaptureImageAsync(this VisualElement view) => Task.FromResult<Stream>(new MemoryStream(BlankPng));
    }
}
