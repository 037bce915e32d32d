// Stand-in for the Neurotec SDK (licence client, finger scanner and template extractor), which no registry serves.
// Only the members that the program calls. The licence server always refuses; a test may activate components.
// The scanner is a file: while NEUROTEC_SCANNER_IMAGE names a path there is one scanner, and an image written
// to that path is the finger placed on its glass. The template is computed from the image's pixels, and the
// image is saved as PNG where WSQ is asked for, since no WSQ codec is served.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Neurotec.Images;
using Neurotec.IO;

namespace Neurotec.Licensing
{
    public static class NLicense
    {
        private static readonly HashSet<string> activated = new HashSet<string>();

        /// <summary>How many times the licence server was asked; read by tests.</summary>
        internal static int ObtainRequests;

        /// <summary>For tests alone: activates components as a licence would.</summary>
        internal static void ActivateForTests(params string[] components)
        {
            lock (activated) activated.UnionWith(components);
        }

        public static bool IsComponentActivated(string component)
        {
            lock (activated) return activated.Contains(component);
        }

        /// <summary>No licence server is reachable: the request is always refused.</summary>
        public static bool ObtainComponents(string address, int port, string components)
        {
            Interlocked.Increment(ref ObtainRequests);
            return false;
        }

        public static void ReleaseComponents(string components)
        {
            lock (activated) activated.Remove(components);
        }
    }
}

namespace Neurotec.IO
{
    public class NBuffer
    {
        private readonly byte[] data;

        public NBuffer(byte[] data)
        {
            this.data = data;
        }

        public byte[] ToArray()
        {
            return (byte[])data.Clone();
        }
    }
}

namespace Neurotec.Images
{
    public enum NImageFormat { Wsq }

    /// <summary>A grayscale image.</summary>
    public class NImage
    {
        internal readonly Bitmap Bitmap;

        internal NImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        /// <summary>No WSQ codec is served: the image is written as PNG.</summary>
        public NBuffer Save(NImageFormat format)
        {
            using (var stream = new MemoryStream())
            {
                Bitmap.Save(stream, ImageFormat.Png);
                return new NBuffer(stream.ToArray());
            }
        }
    }
}

namespace Neurotec.Devices
{
    public class NDevice
    {
    }

    public class NFScanner : NDevice
    {
        internal readonly string GlassPath;

        internal NFScanner(string glassPath)
        {
            GlassPath = glassPath;
        }
    }

    public class NFingerScanner : NFScanner
    {
        internal NFingerScanner(string glassPath) : base(glassPath)
        {
        }
    }

    public class NDeviceManager
    {
        private const string ScannerVariable = "NEUROTEC_SCANNER_IMAGE";

        public IList<NDevice> Devices
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(ScannerVariable);
                var devices = new List<NDevice>();
                if (!string.IsNullOrEmpty(path))
                {
                    devices.Add(new NFingerScanner(path));
                }
                return devices;
            }
        }
    }
}

namespace Neurotec.Biometrics
{
    public enum NBiometricStatus { None, Ok, Canceled, BadObject }

    public enum NBiometricType { None, Finger }

    [Flags]
    public enum NBiometricOperations { None = 0, Capture = 1, CreateTemplate = 2 }

    public enum NTemplateSize { Small, Medium, Large }

    public class NFinger
    {
        public NImage Image { get; internal set; }
    }

    public class NSubject
    {
        internal byte[] Template;

        public List<NFinger> Fingers { get; } = new List<NFinger>();

        public NBuffer GetTemplateBuffer()
        {
            return new NBuffer(Template);
        }
    }

    public class NBiometricTask
    {
        internal NBiometricOperations Operations;
        internal NSubject Subject;

        public NBiometricStatus Status { get; internal set; }
    }
}

namespace Neurotec.Biometrics.Client
{
    public class NBiometricClient : IDisposable
    {
        private const int Grid = 16;
        private CancellationTokenSource cancellation = new CancellationTokenSource();

        public bool UseDeviceManager { get; set; }
        public NBiometricType BiometricTypes { get; set; }
        public NTemplateSize FingersTemplateSize { get; set; }
        public NDeviceManager DeviceManager { get; private set; }
        public NFScanner FingerScanner { get; set; }

        public void Initialize()
        {
            DeviceManager = new NDeviceManager();
        }

        public NBiometricTask CreateTask(NBiometricOperations operations, NSubject subject)
        {
            return new NBiometricTask { Operations = operations, Subject = subject };
        }

        /// <summary>Waits on a worker thread for a finger on the scanner's glass, then calls back.</summary>
        public IAsyncResult BeginPerformTask(NBiometricTask task, AsyncCallback callback, object state)
        {
            CancellationToken token = cancellation.Token;
            var result = Task.Factory.StartNew(s => Perform(task, token), state, TaskCreationOptions.LongRunning);
            if (callback != null)
            {
                result.ContinueWith(t => callback(t));
            }
            return result;
        }

        public NBiometricTask EndPerformTask(IAsyncResult result)
        {
            return ((Task<NBiometricTask>)result).Result;
        }

        public void Cancel()
        {
            CancellationTokenSource old = Interlocked.Exchange(ref cancellation, new CancellationTokenSource());
            old.Cancel();
        }

        public void Dispose()
        {
            cancellation.Cancel();
        }

        private NBiometricTask Perform(NBiometricTask task, CancellationToken token)
        {
            byte[] data = WaitForFinger(FingerScanner.GlassPath, token);
            if (data == null)
            {
                task.Status = NBiometricStatus.Canceled;
                return task;
            }

            Bitmap gray = ToGrayscale(data);
            if (gray == null)
            {
                task.Status = NBiometricStatus.BadObject;
                return task;
            }

            task.Subject.Fingers[0].Image = new NImage(gray);
            if ((task.Operations & NBiometricOperations.CreateTemplate) != 0)
            {
                task.Subject.Template = Extract(gray);
            }
            task.Status = NBiometricStatus.Ok;
            return task;
        }

        /// <summary>Returns the file's bytes once it exists and has stopped growing, and deletes it (the finger is lifted).</summary>
        private static byte[] WaitForFinger(string path, CancellationToken token)
        {
            long previous = -1;
            while (!token.IsCancellationRequested)
            {
                var file = new FileInfo(path);
                long length = file.Exists ? file.Length : -1;
                if (length > 0 && length == previous)
                {
                    byte[] data = File.ReadAllBytes(path);
                    File.Delete(path);
                    return data;
                }
                previous = length;
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>The grayscale image, or null when the data is no image or all its pixels are one shade.</summary>
        private static Bitmap ToGrayscale(byte[] data)
        {
            Bitmap source;
            try
            {
                source = new Bitmap(new MemoryStream(data));
            }
            catch (Exception)
            {
                return null;
            }

            var gray = new Bitmap(source.Width, source.Height, PixelFormat.Format24bppRgb);
            int first = -1;
            bool uniform = true;
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    Color c = source.GetPixel(x, y);
                    int v = (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
                    gray.SetPixel(x, y, Color.FromArgb(v, v, v));
                    if (first < 0) first = v;
                    uniform &= v == first;
                }
            }
            source.Dispose();
            return uniform ? null : gray;
        }

        /// <summary>The extractor's stand-in: the mean shade of each cell of a 16 x 16 grid over the image.</summary>
        private static byte[] Extract(Bitmap gray)
        {
            var sums = new long[Grid * Grid];
            var counts = new long[Grid * Grid];
            for (int y = 0; y < gray.Height; y++)
            {
                for (int x = 0; x < gray.Width; x++)
                {
                    int cell = y * Grid / gray.Height * Grid + x * Grid / gray.Width;
                    sums[cell] += gray.GetPixel(x, y).R;
                    counts[cell]++;
                }
            }

            var template = new byte[Grid * Grid];
            for (int i = 0; i < template.Length; i++)
            {
                template[i] = (byte)(counts[i] == 0 ? 0 : sums[i] / counts[i]);
            }
            return template;
        }
    }
}
