using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Emgu.CV;
using Emgu.CV.CvEnum;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// Camera through Emgu CV: Start opens the first camera at the configured size and raises
    /// FrameChanged with each frame it grabs, until Stop.
    /// </summary>
    public class EmguCapture : DeviceAbstract, ICamera
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string deviceName = "Emgu Camera";
        /// <summary>
        /// Index of the camera opened; 0 is the first the system lists.
        /// </summary>
        private const int cameraIndex = 0;
        /// <summary>
        /// Wait before asking again when the camera gave no frame.
        /// </summary>
        private const int noFrameDelayMs = 100;

        private readonly object captureLock = new object();
        private readonly int width;
        private readonly int height;
        private VideoCapture capture;
        private CancellationTokenSource cts;
        private Task grabber;

        /// <summary>
        /// Raised with each frame grabbed, on the grabbing task; the receiver owns the bitmap.
        /// </summary>
        public event EventHandler<Bitmap> FrameChanged;

        /// <summary>
        /// Event raised when the device reports an alert
        /// </summary>
        public override event EventHandler<DeviceAlertArgs> DeviceAlert;

        /// <summary>
        /// Opens the camera; throws when it cannot be opened, so that the factory takes the mock.
        /// </summary>
        /// <param name="width">Frame width in pixels</param>
        /// <param name="height">Frame height in pixels</param>
        public EmguCapture(int width, int height)
        {
            this.width = width;
            this.height = height;
            using (var probe = new VideoCapture(cameraIndex))
            {
                if (!probe.IsOpened)
                {
                    throw new Exception($"{deviceName} {cameraIndex} could not be opened");
                }
            }
            logger.Info($"{deviceName} configured for {width}x{height}, awaiting Start");
        }

        #region DeviceDefaults

        /// <summary>
        /// Opens the camera and starts grabbing frames. A camera that does not open is logged and
        /// raises DeviceAlert; Status then reports false.
        /// </summary>
        public override void Start()
        {
            lock (captureLock)
            {
                if (capture != null)
                {
                    return;
                }

                try
                {
                    capture = new VideoCapture(cameraIndex);
                    capture.Set(CapProp.FrameWidth, width);
                    capture.Set(CapProp.FrameHeight, height);

                    if (!capture.IsOpened)
                    {
                        capture.Dispose();
                        capture = null;
                        logger.Error($"{deviceName} {cameraIndex} could not be opened");
                        DeviceAlert?.Invoke(this, new DeviceAlertArgs("DeviceAlert", $"Camera Failure - {deviceName} {cameraIndex} could not be opened"));
                        return;
                    }

                    cts = new CancellationTokenSource();
                    var token = cts.Token;
                    var source = capture;
                    grabber = Task.Factory.StartNew(() => Grab(source, token), token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                    logger.Info($"{deviceName} {cameraIndex} started at {width}x{height}");
                }
                catch (Exception e)
                {
                    capture?.Dispose();
                    capture = null;
                    logger.Error(e, $"An unhandled exception has occurred while attempting to start {deviceName}");
                }
            }
        }

        /// <summary>
        /// Stops grabbing and closes the camera.
        /// </summary>
        public override void Stop()
        {
            lock (captureLock)
            {
                if (capture == null)
                {
                    return;
                }

                try
                {
                    cts.Cancel();
                    // QueryFrame returns within a frame period, so the grabber ends shortly.
                    grabber?.Wait(TimeSpan.FromSeconds(2));
                }
                catch (AggregateException e)
                {
                    logger.Error(e, $"{deviceName} frame grabbing ended with an error");
                }
                finally
                {
                    capture.Dispose();
                    capture = null;
                    cts.Dispose();
                    cts = null;
                    grabber = null;
                    logger.Info($"{deviceName} was successfully stopped");
                }
            }
        }

        /// <summary>
        /// True while the camera is open.
        /// </summary>
        public override bool Status()
        {
            var current = capture;
            return current != null && current.IsOpened;
        }

        #endregion DeviceDefaults

        /// <summary>
        /// Grabs frames until cancelled and raises FrameChanged for each one.
        /// </summary>
        private void Grab(VideoCapture source, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                Bitmap frame = null;
                try
                {
                    using (Mat mat = source.QueryFrame())
                    {
                        if (mat != null && !mat.IsEmpty)
                        {
                            frame = mat.ToBitmap();
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, $"{deviceName} failed to grab a frame");
                }

                if (frame == null)
                {
                    token.WaitHandle.WaitOne(noFrameDelayMs);
                    continue;
                }

                try
                {
                    FrameChanged?.Invoke(this, frame);
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred in a {deviceName} frame handler");
                }
            }
        }
    }
}
