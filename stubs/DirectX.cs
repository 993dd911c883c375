// Stand-in for Managed DirectX 9 (Microsoft.DirectX and Microsoft.DirectX.Direct3D), which cannot
// be had on this host. It is not a renderer: the device keeps its state as plain values, and each
// mesh is painted flat with GDI+ on the current render target, where World x View x Projection
// puts it, so that what the program computed can be read on screen. No lighting, no depth test.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// 4x4 matrix for row vectors (v * M), translation in M41 to M43, as Direct3D uses it.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { return FromRows(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        public static Matrix Translation(float x, float y, float z)
        {
            return FromRows(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
        }

        /// <summary>
        /// Left-handed rotation: roll about z, then pitch about x, then yaw about y.
        /// </summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            float cy = (float)Math.Cos(yaw), sy = (float)Math.Sin(yaw);
            float cp = (float)Math.Cos(pitch), sp = (float)Math.Sin(pitch);
            float cr = (float)Math.Cos(roll), sr = (float)Math.Sin(roll);
            Matrix z = FromRows(cr, sr, 0, 0, -sr, cr, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
            Matrix x = FromRows(1, 0, 0, 0, 0, cp, sp, 0, 0, -sp, cp, 0, 0, 0, 0, 1);
            Matrix y = FromRows(cy, 0, -sy, 0, 0, 1, 0, 0, sy, 0, cy, 0, 0, 0, 0, 1);
            return z * x * y;
        }

        /// <summary>
        /// Left-handed perspective projection: x and y from -1 to 1 cover the view, z from 0 at the
        /// near plane to 1 at the far plane, and w is the distance along z.
        /// </summary>
        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = 1.0f / (float)Math.Tan(fieldOfViewY / 2);
            float q = zfarPlane / (zfarPlane - znearPlane);
            return FromRows(yScale / aspectRatio, 0, 0, 0, 0, yScale, 0, 0, 0, 0, q, 1, 0, 0, -q * znearPlane, 0);
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            float[] a = left.ToArray(), b = right.ToArray(), c = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        c[4 * i + j] += a[4 * i + k] * b[4 * k + j];
            return FromRows(c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], c[8], c[9], c[10], c[11], c[12], c[13], c[14], c[15]);
        }

        private float[] ToArray()
        {
            return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        private static Matrix FromRows(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                                       float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            Matrix m;
            m.M11 = m11; m.M12 = m12; m.M13 = m13; m.M14 = m14;
            m.M21 = m21; m.M22 = m22; m.M23 = m23; m.M24 = m24;
            m.M31 = m31; m.M32 = m32; m.M33 = m33; m.M34 = m34;
            m.M41 = m41; m.M42 = m42; m.M43 = m43; m.M44 = m44;
            return m;
        }
    }
}

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware }
    [Flags]
    public enum CreateFlags { SoftwareVertexProcessing = 1, HardwareVertexProcessing = 2 }
    public enum Format { Unknown }
    public enum SwapEffect { Discard }
    public enum DepthFormat { D16 }
    public enum PresentInterval { Immediate }
    public enum BackBufferType { Mono }
    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }
    public enum LightType { Directional }

    public static class Geometry
    {
        public static float DegreeToRadian(float degree)
        {
            return degree * (float)Math.PI / 180.0f;
        }
    }

    /// <summary>
    /// Colour with components as the callers give them, 0 to 255.
    /// </summary>
    public struct ColorValue
    {
        public float Red;
        public float Green;
        public float Blue;
        public float Alpha;

        public ColorValue(float r, float g, float b, float a)
        {
            Red = r;
            Green = g;
            Blue = b;
            Alpha = a;
        }

        internal Color ToColor()
        {
            return Color.FromArgb(Clamp(Alpha), Clamp(Red), Clamp(Green), Clamp(Blue));
        }

        private static int Clamp(float v)
        {
            return (int)Math.Max(0, Math.Min(255, v));
        }
    }

    public struct Material
    {
        public ColorValue AmbientColor { get; set; }
        public ColorValue DiffuseColor { get; set; }
    }

    public class Light
    {
        public LightType Type { get; set; }
        public Microsoft.DirectX.Vector3 Direction { get; set; }
        public Color Diffuse { get; set; }
        public Color Specular { get; set; }
        public bool Enabled { get; set; }
    }

    public class Lights
    {
        private readonly Dictionary<int, Light> lights = new Dictionary<int, Light>();

        public Light this[int index]
        {
            get
            {
                if (!lights.ContainsKey(index))
                    lights[index] = new Light();
                return lights[index];
            }
        }
    }

    public class Transforms
    {
        public Microsoft.DirectX.Matrix World { get; set; } = Microsoft.DirectX.Matrix.Identity;
        public Microsoft.DirectX.Matrix View { get; set; } = Microsoft.DirectX.Matrix.Identity;
        public Microsoft.DirectX.Matrix Projection { get; set; } = Microsoft.DirectX.Matrix.Identity;
    }

    public class RenderStates
    {
        public bool ZBufferEnable { get; set; }
        public bool Lighting { get; set; }
        public bool SpecularEnable { get; set; }
        public Color Ambient { get; set; }
    }

    public struct DeviceCaps
    {
        public bool SupportsHardwareTransformAndLight { get; internal set; }
    }

    public struct Caps
    {
        public DeviceCaps DeviceCaps { get; internal set; }
    }

    public class AdapterInformation
    {
        public int Adapter { get; internal set; }
    }

    public class AdapterListCollection
    {
        public AdapterInformation Default { get; } = new AdapterInformation();
    }

    /// <summary>
    /// This machine has one adapter, 0, with no hardware transform and lighting.
    /// </summary>
    public static class Manager
    {
        public static AdapterListCollection Adapters { get; } = new AdapterListCollection();

        public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
        {
            if (adapter != Adapters.Default.Adapter)
                throw new ArgumentOutOfRangeException("adapter");
            return new Caps();
        }
    }

    public class PresentParameters
    {
        public Format BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int BackBufferCount { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public bool Windowed { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
        public DepthFormat AutoDepthStencilFormat { get; set; }
        public PresentInterval PresentationInterval { get; set; }
    }

    /// <summary>
    /// A back buffer: a bitmap that Clear and DrawSubset paint.
    /// </summary>
    public class Surface : IDisposable
    {
        internal Bitmap Bitmap;

        internal Surface(int width, int height)
        {
            Bitmap = new Bitmap(Math.Max(width, 1), Math.Max(height, 1));
        }

        public void Dispose()
        {
            if (Bitmap != null)
                Bitmap.Dispose();
            Bitmap = null;
        }
    }

    public class SwapChain : IDisposable
    {
        private readonly IntPtr window;
        private readonly Surface backBuffer;

        public SwapChain(Device device, PresentParameters presentParameters)
        {
            window = presentParameters.DeviceWindowHandle;
            Size size = new Size(presentParameters.BackBufferWidth, presentParameters.BackBufferHeight);
            if (size.Width == 0 || size.Height == 0)
                size = Control.FromHandle(window).ClientSize;
            backBuffer = new Surface(size.Width, size.Height);
        }

        public Surface GetBackBuffer(int backBuffer, BackBufferType type)
        {
            return this.backBuffer;
        }

        /// <summary>
        /// Draws the back buffer stretched over the client area of the window.
        /// </summary>
        public void Present()
        {
            Control control = Control.FromHandle(window);
            if (control == null)
                return;
            using (Graphics g = control.CreateGraphics())
            {
                g.DrawImage(backBuffer.Bitmap, control.ClientRectangle);
            }
        }

        public void Dispose()
        {
            backBuffer.Dispose();
        }
    }

    public class Device : IDisposable
    {
        internal Surface Target;
        internal bool InScene;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
        }

        public event EventHandler DeviceReset;

        public Transforms Transform { get; } = new Transforms();
        public Material Material { get; set; }
        public RenderStates RenderState { get; } = new RenderStates();
        public Lights Lights { get; } = new Lights();

        public void SetRenderTarget(int renderTargetIndex, Surface renderTarget)
        {
            Target = renderTarget;
        }

        /// <summary>
        /// Fills the render target with the colour, opaque.
        /// </summary>
        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            if ((flags & ClearFlags.Target) == 0)
                return;
            using (Graphics g = Graphics.FromImage(Target.Bitmap))
            {
                g.Clear(Color.FromArgb(255, color));
            }
        }

        public void BeginScene()
        {
            InScene = true;
        }

        public void EndScene()
        {
            InScene = false;
        }

        /// <summary>
        /// The device holds nothing that needs releasing here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A flat shape in the xy plane of its own space, kept as a GDI+ path in those units.
    /// </summary>
    public class Mesh : IDisposable
    {
        // A 20-character row of text spans this many units along x.
        private const float RowWidth = 10.5f;
        private const float EmSize = 100.0f;

        private readonly Device device;
        private GraphicsPath path = new GraphicsPath();

        private Mesh(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// The text on a fixed grid of RowWidth / 20 units a character, its baseline on the x axis
        /// from the origin. Deviation and extrusion shape real glyph outlines and are not needed here.
        /// </summary>
        public static Mesh TextFromFont(Device device, Font font, string text, float deviation, float extrusion)
        {
            Mesh mesh = new Mesh(device);
            if (text == null)
                return mesh;
            FontFamily family = font.FontFamily;
            float advance;
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            using (Font f = new Font(family, EmSize, font.Style, GraphicsUnit.Pixel))
            {
                advance = g.MeasureString("0", f, PointF.Empty, StringFormat.GenericTypographic).Width;
            }
            for (int i = 0; i < text.Length; i++)
            {
                if (!char.IsWhiteSpace(text[i]))
                    mesh.path.AddString(text[i].ToString(), family, (int)font.Style, EmSize, new PointF(i * advance, 0), StringFormat.GenericTypographic);
            }
            float unit = RowWidth / 20 / advance;
            float ascent = EmSize * family.GetCellAscent(font.Style) / family.GetEmHeight(font.Style);
            using (System.Drawing.Drawing2D.Matrix toUnits = new System.Drawing.Drawing2D.Matrix(unit, 0, 0, -unit, 0, ascent * unit))
            {
                mesh.path.Transform(toUnits);
            }
            return mesh;
        }

        /// <summary>
        /// A regular polygon with sides of the given length around the origin, one corner on +x.
        /// </summary>
        public static Mesh Polygon(Device device, float length, int sides)
        {
            Mesh mesh = new Mesh(device);
            double radius = length / (2 * Math.Sin(Math.PI / sides));
            PointF[] corners = new PointF[sides];
            for (int i = 0; i < sides; i++)
                corners[i] = new PointF((float)(radius * Math.Cos(2 * Math.PI * i / sides)), (float)(radius * Math.Sin(2 * Math.PI * i / sides)));
            mesh.path.AddPolygon(corners);
            return mesh;
        }

        /// <summary>
        /// Paints the shape in the material's diffuse colour on the device's render target. The
        /// origin and the ends of the x and y unit vectors go through World x View x Projection,
        /// and the shape follows the plane they span, mirrored where x comes out pointing left.
        /// </summary>
        public void DrawSubset(int attributeId)
        {
            if (path == null)
                throw new ObjectDisposedException("Mesh");
            if (!device.InScene)
                return;
            Bitmap target = device.Target.Bitmap;
            Microsoft.DirectX.Matrix m = device.Transform.World * device.Transform.View * device.Transform.Projection;
            PointF o, x, y;
            if (!Project(m, 0, 0, target.Size, out o) || !Project(m, 1, 0, target.Size, out x) || !Project(m, 0, 1, target.Size, out y))
                return;
            using (GraphicsPath shape = (GraphicsPath)path.Clone())
            using (System.Drawing.Drawing2D.Matrix toPixels = new System.Drawing.Drawing2D.Matrix(x.X - o.X, x.Y - o.Y, y.X - o.X, y.Y - o.Y, o.X, o.Y))
            using (Graphics g = Graphics.FromImage(target))
            using (Brush brush = new SolidBrush(device.Material.DiffuseColor.ToColor()))
            {
                shape.Transform(toPixels);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.FillPath(brush, shape);
            }
        }

        /// <summary>
        /// Pixel position of a point of the xy plane, false when it lies behind the eye.
        /// </summary>
        private static bool Project(Microsoft.DirectX.Matrix m, float px, float py, Size size, out PointF pixel)
        {
            float x = px * m.M11 + py * m.M21 + m.M41;
            float y = px * m.M12 + py * m.M22 + m.M42;
            float w = px * m.M14 + py * m.M24 + m.M44;
            pixel = new PointF((x / w + 1) / 2 * size.Width, (1 - y / w) / 2 * size.Height);
            return w > 0;
        }

        public void Dispose()
        {
            if (path != null)
                path.Dispose();
            path = null;
        }
    }
}
