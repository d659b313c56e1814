// Stand-in for Teigha .NET (a commercial CAD SDK that no registry here serves): Teigha.GraphicsSystem
// and Teigha.GraphicsInterface. Only what CADView calls: a GDI device that draws the current layout's
// lines, through its view, into the window given as WindowHWND. No renderer is rebuilt here.
using System;
using System.Drawing;
using System.Linq;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

namespace Teigha.GraphicsInterface
{
	public enum InvalidationHint { kInvalidateAll }
}

namespace Teigha.GraphicsSystem
{
	public class GsModule : IDisposable
	{
		public Device CreateDevice() { return new Device(); }
		public void Dispose() { }
	}

	public class Device : IDisposable
	{
		// The background, then the colour of the lines.
		public static readonly Color[] DarkPalette = { Color.Black, Color.White };

		// It draws through the window handle alone. It takes no WindowHDC: under Mono a Graphics whose
		// HDC is still out cannot be disposed.
		readonly Dictionary properties = new Dictionary("WindowHWND", "DoubleBufferEnabled");
		public Dictionary Properties { get { return properties; } }

		public void Dispose() { }
	}

	public class ContextForDbDatabase
	{
		internal readonly Database Database;
		public ContextForDbDatabase(Database database) { Database = database; }
		public bool UseGsModel { get; set; }
		// The plot style table file in use, or null.
		public string PlotStyleSheet { get; set; }
	}

	// Nothing is cached, so there is nothing to invalidate.
	public class Model
	{
		public void Invalidate(InvalidationHint hint) { }
	}

	public class LayoutHelperDevice : IDisposable
	{
		readonly Device device;
		readonly Layout layout;
		Color[] palette = Device.DarkPalette;

		LayoutHelperDevice(Device device, Layout layout)
		{
			this.device = device;
			this.layout = layout;
			Model = new Model();
		}

		// A device showing the current layout through its active viewport's view.
		public static LayoutHelperDevice SetupActiveLayoutViews(Device device, ContextForDbDatabase ctx)
		{
			return new LayoutHelperDevice(device, ctx.Database.Current);
		}

		public View ActiveView { get { return layout.View; } }
		public Model Model { get; private set; }

		public void SetLogicalPalette(Color[] palette) { this.palette = palette; }

		public void OnSize(Rectangle rect) { ActiveView.Rect = rect; }

		public void Update()
		{
			View view = ActiveView;
			Matrix3d toDevice = view.WorldToDeviceMatrix;
			RxVariant doubleBuffer = device.Properties["DoubleBufferEnabled"];
			bool buffered = doubleBuffer != null && (bool)doubleBuffer.Value;
			using (Graphics window = Graphics.FromHwnd(new IntPtr((int)device.Properties["WindowHWND"].Value)))
			using (Bitmap buffer = buffered ? new Bitmap(Math.Max(view.Rect.Right, 1), Math.Max(view.Rect.Bottom, 1)) : null)
			using (Graphics g = buffered ? Graphics.FromImage(buffer) : null)
			using (Brush background = new SolidBrush(palette[0]))
			using (Pen pen = new Pen(palette[1])) {
				Graphics target = g ?? window;
				target.FillRectangle(background, view.Rect);
				foreach (Line line in layout.Block.Lines) {
					Point3d a = line.Start.TransformBy(toDevice), b = line.End.TransformBy(toDevice);
					target.DrawLine(pen, (float)a.X, (float)a.Y, (float)b.X, (float)b.Y);
				}
				if (g != null)
					window.DrawImageUnscaled(buffer, 0, 0);
			}
		}

		public void Dispose() { }
	}

	// A top view: eye coordinates are world coordinates less the target; the field is fitted into the
	// device rectangle at one scale for both axes, y up.
	public class View : IDisposable
	{
		readonly Layout layout;
		Point3d target;
		double fieldWidth = 1, fieldHeight = 1;
		internal Rectangle Rect;

		internal View(Layout layout)
		{
			this.layout = layout;
			BoundBlock3d box = new BoundBlock3d();
			if (Extents(box))
				ZoomExtents(box);
		}

		public Point3d Position { get { return new Point3d(target.X, target.Y, target.Z + 1); } }
		public Matrix3d ViewingMatrix { get { return new Matrix3d(1, 1, 1, -target.X, -target.Y, -target.Z); } }
		// The device rectangle's span in pixels, from the first pixel's centre to the last's.
		double SpanX { get { return Rect.Width - 1; } }
		double SpanY { get { return Rect.Height - 1; } }

		public Matrix3d ProjectionMatrix
		{
			get
			{
				double scale = Math.Min(SpanX / fieldWidth, SpanY / fieldHeight);
				return new Matrix3d(2 * scale / SpanX, 2 * scale / SpanY, 1, 0, 0, 0);
			}
		}
		public Matrix3d ScreenMatrix
		{
			get { return new Matrix3d(SpanX / 2, -SpanY / 2, 1, Rect.X + SpanX / 2, Rect.Y + SpanY / 2, 0); }
		}
		public Matrix3d WorldToDeviceMatrix { get { return ScreenMatrix * ProjectionMatrix * ViewingMatrix; } }

		public void Zoom(double factor)
		{
			fieldWidth /= factor;
			fieldHeight /= factor;
		}

		public void Dolly(Vector3d v) { target = new Point3d(target.X + v.X, target.Y + v.Y, target.Z + v.Z); }

		internal bool Extents(BoundBlock3d box)
		{
			Matrix3d toEye = ViewingMatrix;
			var ends = layout.Block.Lines.SelectMany(l => new[] { l.Start, l.End }).Select(p => p.TransformBy(toEye)).ToList();
			if (ends.Count > 0)
				box.Set(new Point3d(ends.Min(p => p.X), ends.Min(p => p.Y), ends.Min(p => p.Z)),
					new Point3d(ends.Max(p => p.X), ends.Max(p => p.Y), ends.Max(p => p.Z)));
			return ends.Count > 0;
		}

		internal void ZoomExtents(BoundBlock3d box)
		{
			Point3d min = box.GetMinimumPoint(), max = box.GetMaximumPoint();
			Dolly(new Vector3d((min.X + max.X) / 2, (min.Y + max.Y) / 2, 0));
			fieldWidth = max.X - min.X;
			fieldHeight = max.Y - min.Y;
		}

		public void Dispose() { }
	}
}
