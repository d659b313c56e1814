/*
 * Drives Form1 the way the program does, opening DXF drawings that the database reads, and checks
 * what it shows by mapping world points through the active view's matrix to panel pixels. Private
 * fields and event handlers are reached by reflection, and Pump runs the message loop until a
 * background load has finished. Each test gets a temporary folder for the files it writes, and
 * Dispose closes every form still open. Tests run one at a time because they share
 * Application.OpenForms, the DDPLOTSTYLEPATHS variable and the file and handle store.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CADView;
using CADView.CAD;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CADView.Tests
{
	// Runs in an X display (DISPLAY), with libuser32.so beside the program.
	public class ViewerTests : IDisposable
	{
		/// <summary>
		/// The shipped drawing has three layouts, the second current: paging down twice reaches
		/// Model as page 3 and paging up reaches Layout1 as page 1.
		/// </summary>
		static readonly string Layouts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "layouts.dxf");
		/// <summary>
		/// A GUID in the name keeps each test's folder apart; the constructor creates it and
		/// Dispose deletes it with all the drawings written there.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "cadview-" + Guid.NewGuid().ToString("N"));

		// The paper layout "Sheet" is current; it names the plot style table plot.ctb and holds one vertical line.
		const string Sheet = "0 SECTION 2 HEADER 9 $TILEMODE 70 0 0 ENDSEC 0 SECTION 2 TABLES 0 BLOCK_RECORD 5 1F 2 *Model_Space "
			+ "0 BLOCK_RECORD 5 1E 2 *Paper_Space 0 ENDSEC 0 SECTION 2 ENTITIES 0 LINE 330 1E 10 50 20 0 11 50 21 100 0 ENDSEC "
			+ "0 SECTION 2 OBJECTS 0 LAYOUT 1 Model 330 1F 0 LAYOUT 1 Sheet 330 1E 7 plot.ctb 0 ENDSEC 0 EOF";

		public ViewerTests() { Directory.CreateDirectory(dir); }

		public void Dispose()
		{
			// Copied to an array first, since disposing a form removes it from OpenForms while it
			// is being enumerated.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Dispose();
			Directory.Delete(dir, true);
		}

		class TestForm : Form1
		{
			public IntPtr HitTest(int x, int y)
			{
				// 0x0084 is WM_NCHITTEST; lParam carries the screen point as y in the high word
				// and x in the low, and the hit code comes back in Result.
				Message m = Message.Create(Handle, 0x0084, IntPtr.Zero, (IntPtr)((y << 16) | x));
				WndProc(ref m);
				return m.Result;
			}
		}

		static T Get<T>(Form1 form, string field)
		{
			// A field name that Form1 lacks makes GetField return null and the test fail with a
			// NullReferenceException.
			return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		static void Call(Form1 form, string handler, EventArgs e)
		{
			// Handlers take the form itself as sender, as a control's event would pass it.
			typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, e });
		}

		static void Pump(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// Runs pending messages every 10 ms for at most 10 seconds; the final assert turns a
			// timeout into a failure rather than a hang.
			while (!done() && watch.ElapsedMilliseconds < 10000) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		// Tokens of a DXF file, group codes and values, separated by white space.
		string Dxf(string name, string tokens)
		{
			string path = Path.Combine(dir, name);
			// Every token goes on a line of its own, so codes and values alternate as the database
			// reads them: "0 EOF" becomes "0\nEOF\n". A value therefore cannot hold a space.
			File.WriteAllText(path, string.Join("\n", tokens.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)) + "\n");
			return path;
		}

		// As SoftHelper starts it: centred, the file opened, then shown; waits for the loading to end.
		static Form1 Open(string file, Form1 form = null)
		{
			form = form ?? new Form1();
			form.CenterFormWnd(IntPtr.Zero);
			Assert.True(form.OpenFile(file));
			form.Show();
			// The page label gets its "第" text only once loading ends, so this is the wait for the
			// drawing to appear.
			Pump(() => Get<Label>(form, "pageTxt").Text.StartsWith("第"));
			return form;
		}

		static Teigha.GraphicsSystem.View View(Form1 form)
		{
			return Get<LayoutHelperDevice>(form, "helperDevice").ActiveView;
		}

		static Point3d Device(Form1 form, double x, double y)
		{
			return new Point3d(x, y, 0).TransformBy(View(form).WorldToDeviceMatrix);
		}

		// The box (world) lies in the drawing panel and reaches both of its sides on one axis.
		static void AssertFits(Form1 form, double x0, double y0, double x1, double y1)
		{
			Size panel = Get<Panel>(form, "cadPanel").ClientSize;
			// a is the box's lower-left corner and b its upper-right; the y axis flips on screen,
			// so b.Y lies above a.Y.
			Point3d a = Device(form, x0, y0), b = Device(form, x1, y1);
			Assert.InRange(a.X, -0.5, b.X);
			Assert.InRange(b.Y, -0.5, a.Y);
			Assert.InRange(b.X, a.X, panel.Width - 0.5);
			Assert.InRange(a.Y, b.Y, panel.Height - 0.5);
			// Half a pixel of slack on each side; with a 400-pixel-wide panel, spanning the width
			// means a.X < 0.5 and b.X > 398.5.
			Assert.True((a.X < 0.5 && b.X > panel.Width - 1.5) || (b.Y < 0.5 && a.Y > panel.Height - 1.5));
		}

		[Fact]
		public void NoArgumentExitsWithoutWindow()
		{
			// Main with an empty argument list must return without leaving a form open.
			typeof(Form1).Assembly.GetType("CADView.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] { new string[0] });
			Assert.Empty(Application.OpenForms);
		}

		[Fact]
		public void OpenShowsTheCurrentLayoutFitted()
		{
			Form1 form = Open(Layouts);
			Assert.Equal("layouts.dxf", Get<Label>(form, "titleLab").Text);
			Assert.Equal("第2/3页", Get<Label>(form, "pageTxt").Text);
			Assert.False(Get<Label>(form, "loadGif").Visible);
			Assert.True(Get<Button>(form, "pageUpBtn").Enabled);
			Assert.True(Get<Button>(form, "pageDownBtn").Enabled);
			AssertFits(form, 20, 20, 277, 190);
		}

		[Fact]
		public void PagesFollowTheButtonsAndStopAtTheEnds()
		{
			Form1 form = Open(Layouts);
			LayoutManager lm = Get<LayoutManager>(form, "lm");
			// The first click moves from page 2 to 3; the second, at the end, leaves Model current
			// and the down button disabled.
			Call(form, "pageDownBtn_Click", EventArgs.Empty);
			Call(form, "pageDownBtn_Click", EventArgs.Empty);
			Assert.Equal("Model", lm.CurrentLayout);
			Assert.Equal("第3/3页", Get<Label>(form, "pageTxt").Text);
			Assert.False(Get<Button>(form, "pageDownBtn").Enabled);
			AssertFits(form, 0, 0, 400, 300);
			// Three clicks from page 3 pass page 2, reach page 1 and then stay there.
			Call(form, "pageUpBtn_Click", EventArgs.Empty);
			Call(form, "pageUpBtn_Click", EventArgs.Empty);
			Call(form, "pageUpBtn_Click", EventArgs.Empty);
			Assert.Equal("Layout1", lm.CurrentLayout);
			Assert.Equal("第1/3页", Get<Label>(form, "pageTxt").Text);
			Assert.False(Get<Button>(form, "pageUpBtn").Enabled);
			Assert.True(Get<Button>(form, "pageDownBtn").Enabled);
			AssertFits(form, 10, 10, 110, 90);
		}

		[Fact]
		public void FileThatIsNoDrawingIsRefused()
		{
			using (Form1 form = new Form1()) {
				// The first token is not a group-code number, so int.Parse throws inside
				// ReadDwgFile and readCad reports false.
				Assert.False(form.readCad(Dxf("notes.dwg", "AC1015 binary")));
			}
		}

		// An empty drawing shows the sheet that $MEASUREMENT picks; a paper layout whose lines have no
		// width takes their extents from the layout's entities.
		[Fact]
		public void ZoomExtentsFallsBackToLayoutExtentsThenSheet()
		{
			const string model = "0 SECTION 2 TABLES 0 BLOCK_RECORD 5 1F 2 *Model_Space 0 ENDSEC 0 SECTION 2 OBJECTS 0 LAYOUT 1 Model 330 1F 0 ENDSEC 0 EOF";
			// A model space without lines fits a 297 × 210 sheet when $MEASUREMENT is 1 and an 11
			// × 8.5 sheet when it is 0.
			AssertFits(Open(Dxf("metric.dxf", "0 SECTION 2 HEADER 9 $MEASUREMENT 70 1 0 ENDSEC " + model)), 0, 0, 297, 210);
			AssertFits(Open(Dxf("english.dxf", "0 SECTION 2 HEADER 9 $MEASUREMENT 70 0 0 ENDSEC " + model)), 0, 0, 11, 8.5);
			// Sheet's only line runs from (50, 0) to (50, 100): its width is zero, so the fit must
			// fill the panel's height.
			AssertFits(Open(Dxf("sheet.dxf", Sheet)), 50, 0, 50, 100);
		}

		[Fact]
		public void PlotStyleTableComesFromTheConfiguredFolder()
		{
			Database database = new Database(false, true);
			database.ReadDwgFile(Dxf("sheet.dxf", Sheet), FileOpenMode.OpenForReadAndAllShare, false, "");
			ContextForDbDatabase ctx = new ContextForDbDatabase(database);
			// The variable stays set for the rest of the process; the first call finds no plot.ctb
			// in the folder and leaves the sheet null.
			Environment.SetEnvironmentVariable("DDPLOTSTYLEPATHS", dir);
			Aux.preparePlotstyles(database, ctx);
			Assert.Null(ctx.PlotStyleSheet);
			File.WriteAllText(Path.Combine(dir, "plot.ctb"), "");
			Aux.preparePlotstyles(database, ctx);
			Assert.Equal(Path.Combine(dir, "plot.ctb"), ctx.PlotStyleSheet);
		}

		[Fact]
		public void WheelZoomsAboutTheCursorAndDragPans()
		{
			Form1 form = Open(Layouts);
			// The world point under pixel (100, 80), found through the inverse of the
			// world-to-device matrix.
			Point3d world = new Point3d(100, 80, 0).TransformBy(View(form).WorldToDeviceMatrix.Inverse());
			double width = Device(form, 277, 0).X - Device(form, 20, 0).X;
			Call(form, "Form1_MouseWheel", new MouseEventArgs(MouseButtons.None, 0, 100, 80, 120));
			// One wheel notch of 120 widens the drawing by 1 / 0.9: a span of 300 pixels becomes
			// about 333.3, while the point under the cursor keeps its pixel.
			Assert.Equal(width / 0.9, Device(form, 277, 0).X - Device(form, 20, 0).X, 6);
			Assert.Equal(100, Device(form, world.X, world.Y).X, 0);
			Assert.Equal(80, Device(form, world.X, world.Y).Y, 0);
			// Dragging from (100, 80) to (130, 60) must move the drawing by 30 and -20 pixels; the
			// move after mouseUp, with no button held, must not pan further.
			Call(form, "cadView_mouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 80, 0));
			Call(form, "cadView_mouseMove", new MouseEventArgs(MouseButtons.Left, 0, 130, 60, 0));
			Call(form, "cadView_mouseUp", new MouseEventArgs(MouseButtons.Left, 1, 130, 60, 0));
			Call(form, "cadView_mouseMove", new MouseEventArgs(MouseButtons.None, 0, 200, 200, 0));
			Assert.Equal(130, Device(form, world.X, world.Y).X, 6);
			Assert.Equal(60, Device(form, world.X, world.Y).Y, 6);
		}

		[Fact]
		public void PanelResizeResizesTheDevice()
		{
			Form1 form = Open(Layouts);
			form.Size = new Size(form.Width + 100, form.Height + 60);
			Size panel = Get<Panel>(form, "cadPanel").ClientSize;
			// Position lies over the view's target, so after the resize the target must map to the
			// panel's centre: (w - 1) / 2, which is 400 for an 801-pixel width.
			Point3d centre = View(form).Position.TransformBy(View(form).WorldToDeviceMatrix);
			Assert.Equal((panel.Width - 1) / 2.0, centre.X, 6);
			Assert.Equal((panel.Height - 1) / 2.0, centre.Y, 6);
		}

		[Fact]
		public void CentresOnTheCallerOrTheScreen()
		{
			Form caller = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual,
				Location = new Point(100, 50), Size = new Size(900, 700) };
			caller.Show();
			Application.DoEvents();
			Form1 form = new Form1();
			form.CenterFormWnd(caller.Handle);
			// The caller's rectangle runs from (100, 50) to (1000, 750), so the form's left edge
			// is (100 + 1000 - width) / 2 and its top is found the same way.
			Assert.Equal(new Point((100 + 1000 - form.Width) / 2, (50 + 750 - form.Height) / 2), form.Location);
			form.CenterFormWnd(IntPtr.Zero);
			Size screen = SystemInformation.PrimaryMonitorSize;
			Assert.Equal(new Point((screen.Width - form.Width) / 2, (screen.Height - form.Height) / 2), form.Location);
		}

		[Fact]
		public void HandedFileIsOpenedAndCentredOnItsCaller()
		{
			// Released while still loading: the background Update has ended when RemoveRes returns.
			string lines = string.Concat(Enumerable.Repeat("0 LINE 330 1E 10 0 20 0 11 99 21 99 ", 20000));
			Form1 loading = new Form1();
			Assert.True(loading.OpenFile(Dxf("many.dxf", Sheet.Replace("0 ENDSEC 0 SECTION 2 OBJECTS", lines + "0 ENDSEC 0 SECTION 2 OBJECTS"))));
			Thread update = Get<Thread>(loading, "updateThread");
			loading.RemoveRes();
			Assert.False(update.IsAlive);
			Form1 form = Open(Layouts);
			Form caller = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual,
				Location = new Point(10, 20), Size = new Size(600, 400) };
			caller.Show();
			Application.DoEvents();
			string other = Path.Combine(dir, "图纸 2.dxf");
			File.Copy(Layouts, other);
			// The stored path has a space and non-ASCII characters; WM_CHANGE_CAD_END makes the
			// open form read it and centre on the stored handle's window, here spanning (10, 20)
			// to (610, 420).
			new memory().Write(other, caller.Handle.ToInt32());
			winApi.SendMessage(form.Handle, Form1.WM_CHANGE_CAD_END, 0, 0);
			Pump(() => Get<Label>(form, "titleLab").Text == "图纸 2.dxf" && Get<Label>(form, "pageTxt").Text.StartsWith("第"));
			Assert.Equal(new Point((10 + 610 - form.Width) / 2, (20 + 420 - form.Height) / 2), form.Location);
		}

		[Fact]
		public void MemoryKeepsTheLastFileAndHandle()
		{
			// The second, shorter write must replace the first completely, leaving nothing of the
			// longer name behind.
			new memory().Write(Path.Combine(dir, "a much longer name of a drawing.dxf"), 7);
			new memory().Write("图.dxf", 42);
			myData data = new memory().read();
			Assert.Equal("图.dxf", data.file);
			Assert.Equal(42, data.hwnd);
		}

		[Fact]
		public void EdgesWithinFivePixelsResize()
		{
			TestForm form = new TestForm();
			form.CenterFormWnd(IntPtr.Zero);
			form.Show();
			Application.DoEvents();
			// r and b are the last pixels inside the form, and cx, cy its centre.
			int x = form.Left, y = form.Top, r = form.Right - 1, b = form.Bottom - 1, cx = x + form.Width / 2, cy = y + form.Height / 2;
			// Win32 hit codes: 13, 14, 16 and 17 are the corners; 10, 11, 12 and 15 are the left,
			// right, top and bottom edges. The fifth pixel inward still counts as edge.
			Assert.Equal(new[] { 13, 14, 16, 17, 10, 11, 12, 15 }, new[] {
				form.HitTest(x + 5, y), form.HitTest(r, y + 5), form.HitTest(x, b), form.HitTest(r - 4, b - 4),
				form.HitTest(x + 2, cy), form.HitTest(r - 2, cy), form.HitTest(cx, y + 3), form.HitTest(cx, b - 4) }.Select(h => (int)h));
			// Six pixels in from both edges gives a code below 10, so no resize border applies
			// there.
			Assert.InRange((int)form.HitTest(x + 6, y + 6), 0, 9);
		}

		[Fact]
		public void CloseButtonClosesAndReleasesTheDrawing()
		{
			Form1 form = Open(Layouts);
			Call(form, "closeBtn_Click", EventArgs.Empty);
			Assert.True(form.IsDisposed);
			// Closing must dispose the form and leave each of these fields null.
			foreach (string field in new[] { "database", "helperDevice", "graphics", "dd" })
				Assert.Null(Get<object>(form, field));
		}
	}
}
