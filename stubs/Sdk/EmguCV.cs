// Stand-in for the Emgu CV SDK (the .NET wrapper of OpenCV): only the members the kiosk's
// EmguCapture uses, named as in Emgu CV 4 (VideoCapture, Mat, CvEnum.CapProp and the ToBitmap
// extension). Its camera is a folder of image files named by the environment variable
// KIOSK_CAMERA_FRAMES: a VideoCapture opens when the folder holds images, and QueryFrame gives
// them in name order, one each 100 ms, over and over, at the size set on the capture.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Emgu.CV.CvEnum;

namespace Emgu.CV.CvEnum
{
    /// <summary>
    /// Capture properties, numbered as in OpenCV.
    /// </summary>
    public enum CapProp
    {
        FrameWidth = 3,
        FrameHeight = 4,
    }
}

namespace Emgu.CV
{
    /// <summary>
    /// An image.
    /// </summary>
    public class Mat : IDisposable
    {
        internal Bitmap Image { get; }

        public int Width
        {
            get { return Image?.Width ?? 0; }
        }

        public int Height
        {
            get { return Image?.Height ?? 0; }
        }

        /// <summary>
        /// True when the image holds no pixels.
        /// </summary>
        public bool IsEmpty
        {
            get { return Width == 0 || Height == 0; }
        }

        public Mat()
        {
        }

        internal Mat(Bitmap image)
        {
            Image = image;
        }

        public void Dispose()
        {
            Image?.Dispose();
        }
    }

    /// <summary>
    /// Conversion of a Mat to a System.Drawing bitmap.
    /// </summary>
    public static class BitmapExtension
    {
        public static Bitmap ToBitmap(this Mat mat)
        {
            return new Bitmap(mat.Image);
        }
    }

    /// <summary>
    /// Frames from a camera.
    /// </summary>
    public class VideoCapture : IDisposable
    {
        private const int frameIntervalMs = 100;
        private readonly string[] frames;
        private int next;
        private int width;
        private int height;

        /// <summary>
        /// Opens camera camIndex (0 is the first).
        /// </summary>
        public VideoCapture(int camIndex = 0)
        {
            string folder = Environment.GetEnvironmentVariable("KIOSK_CAMERA_FRAMES");
            frames = camIndex == 0 && Directory.Exists(folder)
                ? Directory.GetFiles(folder).Where(x => new[] { ".png", ".jpg", ".jpeg", ".bmp" }.Contains(Path.GetExtension(x).ToLowerInvariant())).OrderBy(x => x).ToArray()
                : new string[0];
        }

        /// <summary>
        /// True when the camera was opened.
        /// </summary>
        public bool IsOpened
        {
            get { return frames.Length > 0; }
        }

        /// <summary>
        /// Sets a capture property; false when the camera does not take it.
        /// </summary>
        public bool Set(CapProp property, double value)
        {
            if (property == CapProp.FrameWidth)
            {
                width = (int)value;
            }
            else
            {
                height = (int)value;
            }
            return IsOpened;
        }

        /// <summary>
        /// Waits for the next frame and returns it; null when there is none.
        /// </summary>
        public Mat QueryFrame()
        {
            if (!IsOpened)
            {
                return null;
            }
            Thread.Sleep(frameIntervalMs);
            using (var image = new Bitmap(frames[next++ % frames.Length]))
            {
                return new Mat(new Bitmap(image, width > 0 ? width : image.Width, height > 0 ? height : image.Height));
            }
        }

        public void Dispose()
        {
        }
    }
}
