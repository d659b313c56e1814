/*
 * Shows one drawing file in a borderless window. OpenFile releases whatever is left from an
 * earlier file, reads the new file into a Database, and lists its layouts as pages. It then builds
 * a helper device that draws into cadPanel and runs the first slow Update on a background thread.
 * When that thread posts WM_UPDATE_CAD_END, WndProc enables the page buttons, writes the page
 * label and hides the loading label; after that, painting, wheel zoom, drag panning and page
 * switches all work on the helper device's active view. A later launch hands over its file through
 * shared memory and WM_CHANGE_CAD_END, which re-centres the window and calls OpenFile again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Teigha.Geometry;
using Teigha.DatabaseServices;
using Teigha.GraphicsSystem;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

using System.IO;
using CADView.CAD;
using CADView.Properties;
using System.Threading;

namespace CADView {
  public partial class Form1 : Form{
		//move the borderless window.
		public const int WM_SYSCOMMAND = 0x112;
		/// <summary>
		/// Sent with WM_SYSCOMMAND, SC_MOVE plus HTCAPTION (0xF012) starts a move as if the title
		/// bar were dragged, which the borderless form does not have.
		/// </summary>
		public const int SC_MOVE = 0xF010;
		public const int HTCAPTION = 0x0002;
		//改变窗口大小
		const int WM_NCHITTEST = 0x0084;//鼠标点击
		/// <summary>
		/// These are the Win32 hit-test results; returning one of them from WM_NCHITTEST makes
		/// Windows treat that point as the named border or corner, so the borderless form can be
		/// resized there.
		/// </summary>
		const int HTLEFT = 10;//窗体左边
		const int HTRIGHT = 11;//窗体右边
		const int HTTOP = 12;//窗体上边
		const int HTTOPLEFT = 13;//窗体左上角
		const int HTTOPRIGHT = 14;//窗体右上角
		const int HTBOTTOM = 15;//窗体下边缘
		const int HTBOTTOMLEFT = 16;//窗体左下角
		const int HTBOTTOMRIGHT = 17;//窗体右下角

		//接受
		public const int USER = 0x0400;
		/// <summary>
		/// Private messages above WM_USER (0x400): 0x401 reports that the background Update has
		/// ended, and 0x402 asks the running instance to open the file placed in shared memory.
		/// </summary>
		public const int WM_UPDATE_CAD_END = USER + 0x01;
		public const int WM_CHANGE_CAD_END = USER + 0x02;

		//update cad 线程
		private Thread updateThread;

		private Services dd;
		/// <summary>
		/// Stays null until initializeGraphics runs; the paint, wheel, mouse and resize handlers
		/// check for null, so input before a file is loaded does nothing.
		/// </summary>
		private LayoutHelperDevice helperDevice;
		private Database database;
		private LayoutManager lm;
		/// <summary>
		/// nPageCount is the number of entries in the layout dictionary and nCurrentPage is a
		/// zero-based index into layoutList; the page buttons and the page label are worked out
		/// from these two.
		/// </summary>
		private int nPageCount;
		private int nCurrentPage;
		/// <summary>
		/// Made from cadPanel's window, and its HDC is handed to the GDI device, so it is disposed
		/// and rebuilt together with the device.
		/// </summary>
		private Graphics graphics;
		private ArrayList layoutList;
		/// <summary>
		/// Drag state: bMoveCad is set on mouse down and cleared on mouse up, and CurMousePos holds
		/// the last point seen so each move pans only by the change since then.
		/// </summary>
		private Point CurMousePos;
		private bool bMoveCad;
		
		public Form1 () {
      InitializeComponent ();
			// The wheel handler is wired up here rather than in InitializeComponent.
			this.MouseWheel += Form1_MouseWheel;
			// Turns off the check that throws when a control is touched from a thread other than
			// the one that made it, so work done on updateThread does not raise that exception.
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		//清除资源
		public void RemoveRes()
		{
			// Read once, as the background thread clears the field when it ends. It is waited for,
			// so the device and the drawing below are not released while its Update still runs.
			Thread thread = updateThread;
			if (thread != null)
			{
				// Abort raises ThreadAbortException inside the worker, and Join then blocks until
				// the worker has really ended.
				thread.Abort();
				thread.Join();
				updateThread = null;
			}
			// Objects are freed roughly in reverse of the order they were made: services first in
			// OpenFile, then the database in readCad, then graphics and the device in
			// initializeGraphics.
			if (graphics != null )
			{
				graphics.Dispose();
				graphics = null;
			}
			if (helperDevice != null)
			{
				helperDevice.Dispose();
				helperDevice = null;
			}
			if (database != null)
			{
				database.Dispose();
				database = null;
			}
			if (dd != null)
			{
				dd.Dispose();
				dd = null;
			}
		}
		//打开文件
		public bool OpenFile (string cadfile)
		{
			// The earlier file is cleared first, so reopening through WM_CHANGE_CAD_END replaces
			// the previous database and device instead of keeping them.
			RemoveRes();
			titleLab.Text = Path.GetFileName(cadfile);
			loadGif.Visible = true;
			pageUpBtn.Enabled = false;
			pageDownBtn.Enabled = false;
			// This loading text stays until WndProc handles WM_UPDATE_CAD_END and UpdatePageTxt
			// overwrites it.
			pageTxt.Text = "正在加载文件...";
			dd = new Services();
			// The host services object is installed before the file is read, and its printer style
			// sheet folder is put into this process's DDPLOTSTYLEPATHS environment variable.
			HostApplicationServices.Current = new HostAppServ(dd);
			Environment.SetEnvironmentVariable("DDPLOTSTYLEPATHS", ((HostAppServ)HostApplicationServices.Current).FindConfigPath("PrinterStyleSheetDir"));
			// On failure no worker is started and loadGif stays visible; SoftSingle then frees
			// resources instead of running the form.
			if (!readCad (cadfile)) {
				MessageBox.Show ("打开文档失败！");
				return false;
			}
			//读取cad数据成功才执行update
			// UpdateThread posts to this.Handle, so the handle is made here, on the UI thread, first.
			if (!IsHandleCreated) {
				CreateHandle();
			}
			updateThread = new Thread(new ParameterizedThreadStart(UpdateThread));
			updateThread.Start(cadfile);
			return true;
		}
		//更新函数，防止update的时候卡住界面
		public void UpdateThread(object file)
		{
			// The first full draw runs here, off the UI thread, while loadGif covers the panel;
			// Form_Paint skips drawing for as long as loadGif is visible.
			helperDevice.Update();
			// PostMessage queues WM_UPDATE_CAD_END for the UI thread and returns at once, so the
			// remaining UI work is done in WndProc on that thread.
			winApi.PostMessage(this.Handle, WM_UPDATE_CAD_END, 0, 0);
			updateThread = null;
		}

		
		//在定制的标题条上按下鼠标时，发送移动窗口的消息
		private void titlePanel_MouseDown (object sender, MouseEventArgs e) {
			// Mouse capture is released first so that Windows can take over the drag started by
			// the move command.
			winApi.ReleaseCapture();
			winApi.SendMessage(this.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
		}

		private void Form1_FormClosing (object sender, FormClosingEventArgs e) {
			/* 释放资源 */
			RemoveRes();
		}

		private void closeBtn_Click (object sender, EventArgs e) {
			Close();
		}

		private void closeBtn_MouseHover (object sender, EventArgs e) {
			closeBtn.Image = Resources.closebtn2_h;
		}

		private void closeBtn_MouseLeave (object sender, EventArgs e) {
			closeBtn.Image = Resources.closebtn2_n;
		}

		//窗体放大缩小
		protected override void WndProc(ref Message m)
		{
			
			switch (m.Msg) {
				/* 处理窗体放大缩小消息 */
				case WM_NCHITTEST:
					// The default hit test runs first, so points more than 5 pixels from every
					// edge keep its result.
					base.WndProc(ref m);
					// LParam packs screen coordinates with X in the low 16 bits and Y in the high
					// 16 bits, each signed (negative on a monitor left of or above the primary one).
					// For example, 0x00C80064 gives X=100, Y=200, and 0xFFFEFFFF gives X=-1, Y=-2.
					Point vPoint = new Point((short)((long)m.LParam & 0xFFFF), (short)((long)m.LParam >> 16 & 0xFFFF));
					vPoint = PointToClient(vPoint);
					// Within 5 pixels of one edge gives that side, and near two edges gives the
					// corner. For example, in a 700x500 client area the point (3, 497) has X<=5
					// and Y>=495, so the result is HTBOTTOMLEFT.
					if (vPoint.X <= 5)
					{
						if (vPoint.Y <= 5)
						m.Result = (IntPtr)HTTOPLEFT;
						else if (vPoint.Y >= ClientSize.Height - 5)
						m.Result = (IntPtr)HTBOTTOMLEFT;
						else 
						m.Result = (IntPtr)HTLEFT;
					}
					else if (vPoint.X >= ClientSize.Width - 5)
					{
						
						if (vPoint.Y <= 5)
						m.Result = (IntPtr)HTTOPRIGHT;
						else if (vPoint.Y >= ClientSize.Height - 5)
						m.Result = (IntPtr)HTBOTTOMRIGHT;
						else
						m.Result = (IntPtr)HTRIGHT;
					}
					else if (vPoint.Y <= 5)
					{
						m.Result = (IntPtr)HTTOP;
					}
					else if (vPoint.Y >= ClientSize.Height - 5)
					{
						m.Result = (IntPtr)HTBOTTOM;
					}
					break;
				//接收更新完成消息后刷新
				case WM_UPDATE_CAD_END:
					// Runs on the UI thread once the background Update has finished: the page
					// state is shown, and hiding loadGif lets Form_Paint draw on the Invalidate
					// that follows.
					ChangePageBtnState();
					UpdatePageTxt();
					loadGif.Visible = false;
					this.Invalidate();
					break;
				//接受新打开文件消息,重置cad并刷新
				case WM_CHANGE_CAD_END:
					// The sending instance writes the new file and its caller's window handle to
					// shared memory before it sends this message; here the window is centred on
					// that caller and the file is reopened.
					memory mem = new memory();
					myData data = mem.read();
					CenterFormWnd(new IntPtr(data.hwnd));
					OpenFile(data.file);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		private void Form_Paint (object sender, PaintEventArgs e) {
			// While loadGif is shown, the first Update may still be running on the worker thread,
			// so painting is skipped.
			if (loadGif.Visible) {
				return;
			}
			if (helperDevice != null) {
				// Any exception from Update is caught and ignored, so a failed redraw ends quietly
				// inside the paint handler.
				try {
					helperDevice.Update();
				}
				catch (System.Exception) {
				}
			}
		}
		//调整cadPanel大小的时候，重置helperdevice,更新cad视图
		private void cadPanel_Resize (object sender, EventArgs e) {
			resize();
		}

		//将窗体居中父窗体
		public void CenterFormWnd (IntPtr parentWnd) {
			// A Manual start position makes the Location set below apply when the form is shown.
			StartPosition = FormStartPosition.Manual;
			RECT rect = new RECT();
      Point p = new Point(0, 0);
			// If the handle gives no window rectangle (for example IntPtr.Zero when no second
			// argument was passed), the form is centred on the primary monitor. Example: a parent
			// spanning 100..900 by 100..700 and a 700x500 form give (100+900-700)/2=150 and
			// (700+100-500)/2=150.
			if(!winApi.GetWindowRect(parentWnd, ref rect)) {
				p.X = (SystemInformation.PrimaryMonitorSize.Width - this.Width) / 2;
        p.Y = (SystemInformation.PrimaryMonitorSize.Height - this.Height) / 2;
      }
			else {
				p.X = (rect.Left + rect.Right - this.Width) / 2;
				p.Y = (rect.Bottom + rect.Top - this.Height) / 2;
			}
			this.Location = p;
		}

		//鼠标滚轮缩放
		private void Form1_MouseWheel (object sender, MouseEventArgs e) {
			if (helperDevice == null) {
				return;
			}
			// Zooms about the mouse point. The offset from the view centre to the cursor is
			// computed in pixels, the view is panned by it one way, zoomed by 1/0.9 for wheel up
			// or 0.9 for wheel down, and then panned back by the same pixels. Example: centre
			// (275,200) and cursor (375,250) give X=100, Y=50.
			using (Teigha.GraphicsSystem.View view = helperDevice.ActiveView) {
				Point3d pos = view.Position;
				pos = pos.TransformBy(view.WorldToDeviceMatrix);
				int X = (int)pos.X;
				int Y = (int)pos.Y;
				X = e.X - X;
				Y = e.Y - Y;
				dolly(view, -X, -Y);
				view.Zoom(e.Delta > 0 ? 1.1111111111111112 : 0.9);
				dolly(view, X, Y);
				this.Invalidate();
			}
		}

		//读取cad数据
		public bool readCad (string cadfile) {
			try {
				// ReadDwgFile fills the new database from the file, which is opened for reading
				// while others may share it.
				database = new Database(false, false);
				database.ReadDwgFile(cadfile, Teigha.DatabaseServices.FileOpenMode.OpenForReadAndAllShare, false, "");
				// It is set as the working database before LayoutManager.Current is read.
				HostApplicationServices.WorkingDatabase = database;
				lm = LayoutManager.Current;
				// Each change of CurrentLayout by the page buttons raises LayoutSwitched, and
				// reinitGraphDevice then rebuilds the device.
				lm.LayoutSwitched += reinitGraphDevice;

				cadPanel.Enabled = true;

				if(layoutList == null) {
					layoutList = new ArrayList();
				}
				layoutList.Clear();
				DBDictionary dict = (DBDictionary)database.LayoutDictionaryId.GetObject(OpenMode.ForRead);
				// Pages follow dictionary order, and nCurrentPage becomes the index of the layout
				// current when the file was read. For example, entries Model, Layout1, Layout2
				// with Layout1 current give nPageCount 3 and nCurrentPage 1.
				nPageCount = dict.Count;
				int index = 0;
				foreach (DBDictionaryEntry item in dict) {
					layoutList.Add(item.Key);
					if (item.Key == lm.CurrentLayout)
						nCurrentPage = index;
					index++;
				}
				
				// The device is built first, and then the active viewport is zoomed to fit the
				// drawing.
				initializeGraphics();
				zoom_extents_handler();
			}
			catch (System.Exception) {
				// Any exception, including one from a file that cannot be read, becomes false for
				// OpenFile.
				return false;
			}
			return true;
		}

		private void reinitGraphDevice (object sender, Teigha.DatabaseServices.LayoutEventArgs e) {
			// The device and its Graphics are thrown away and made again, so the views are set up
			// for the layout that is now current.
			helperDevice.Dispose();
			graphics.Dispose();
			initializeGraphics();
		}

		//初始化的时候执行
		private void initializeGraphics () {
			// cadPanel's window handle and a DC from it are handed to the device below, so it
			// renders into the panel and not into the form.
			graphics = Graphics.FromHwnd(cadPanel.Handle);
			// The module and the raw device are disposed when their using blocks end, after
			// helperDevice has been built from them.
			using (Teigha.GraphicsSystem.GsModule module = (Teigha.GraphicsSystem.GsModule)SystemObjects.DynamicLinker.LoadModule("WinGDI.txv", false, true)) {
				using (Device device = module.CreateDevice()) {
					using (Dictionary dict = device.Properties) {
						// Each property is set only when the device reports having it.
						if (dict.Contains ("WindowHWND")) {
							dict.AtPut ("WindowHWND", new RxVariant ((Int32)this.cadPanel.Handle));
						}
						if (dict.Contains ("WindowHDC")) {
							dict.AtPut ("WindowHDC", new RxVariant (graphics.GetHdc ()));
						}
						if (dict.Contains ("DoubleBufferEnabled")) {
							dict.AtPut ("DoubleBufferEnabled", new RxVariant (true));
						}
						if(dict.Contains("EnableSoftwareHLR"))
							dict.AtPut("EnableSoftwareHLR", new RxVariant(true));
						if(dict.Contains("DiscardBackFaces"))
							dict.AtPut ("DiscardBackFaces", new RxVariant (true));
					}
					ContextForDbDatabase ctx = new ContextForDbDatabase(database);
					ctx.UseGsModel = true;
					// SetupActiveLayoutViews builds views for the layout current in the database,
					// which is why a layout switch calls back into this method.
					helperDevice = LayoutHelperDevice.SetupActiveLayoutViews(device, ctx);
					Aux.preparePlotstyles(database, ctx);
				}
				// resize hands the device the panel's size, and a full invalidation makes the next
				// Update redraw everything.
				helperDevice.SetLogicalPalette(Device.DarkPalette);
				resize();
				helperDevice.Model.Invalidate(InvalidationHint.kInvalidateAll);
			}
		}

		//初始化,使全图正常显示
		private void zoom_extents_handler () {
			// The active viewport is opened for write because SetView stores the fitted view back
			// into it.
			DBObject obj = Aux.active_viewport_id(database).GetObject(OpenMode.ForWrite);
			try {
				AbstractViewportData vd = new AbstractViewportData(obj);
				Teigha.GraphicsSystem.View pView = vd.GsView;
				zoom_extents(pView, obj);
				vd.SetView(pView);
				vd.Dispose();
				obj.Dispose();
				this.Invalidate();
			}
			finally {
				if (obj != null) {
					obj.Dispose();
				}
			}
		}

		//计算全图
		private void zoom_extents (Teigha.GraphicsSystem.View pView, DBObject pVpObj) {
			// Extents come from the view first. For viewport number 1, a missing, zero-width or
			// zero-height box falls back to the entities of the current space; for other
			// viewports, only a missing box does.
			using (Teigha.DatabaseServices.AbstractViewPE vpPE = new Teigha.DatabaseServices.AbstractViewPE(pView)) {
				BoundBlock3d blk = new BoundBlock3d();
				bool extExist = vpPE.GetViewExtents(blk);
				if ((pVpObj is Teigha.DatabaseServices.Viewport) && (((Teigha.DatabaseServices.Viewport)pVpObj).Number == 1)) {
					if (!extExist ||
						((blk.GetMinimumPoint().X >= blk.GetMaximumPoint().X) ||
						(blk.GetMinimumPoint().Y >= blk.GetMaximumPoint().Y))
					) {
						extExist = get_layout_extents(database, pView, ref blk);
					}
				}
				else if (!extExist) {
					extExist = get_layout_extents(database, pView, ref blk);
				}

				// With nothing to fit, a fixed sheet is used: 297 by 210 for metric drawings and
				// 11 by 8.5 otherwise, moved into eye coordinates the same way as the entity
				// boxes.
				if (!extExist) {
					if (database.Measurement == MeasurementValue.Metric) {
						blk.Set(Point3d.Origin, new Point3d(297, 210, 0));
					}
					else {
						blk.Set(Point3d.Origin, new Point3d(11, 8.5, 0));
					}
					blk.TransformBy(pView.ViewingMatrix);
				}
				vpPE.ZoomExtents(blk);
			}
		}

		//当前布局中实体的范围, 视图的眼坐标; 没有实体时为 false
		private bool get_layout_extents (Database db, Teigha.GraphicsSystem.View pView, ref BoundBlock3d bbox) {
			bool found = false;
			Point3d min = Point3d.Origin, max = Point3d.Origin;
			using (BlockTableRecord space = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForRead)) {
				// Each entity's box is moved into eye coordinates and merged, with the first box
				// seeding min and max. For example, boxes (0,0)-(10,5) and (-2,3)-(4,8) merge to
				// (-2,0)-(10,8).
				foreach (ObjectId id in space) {
					using (Entity ent = (Entity)id.GetObject(OpenMode.ForRead)) {
						BoundBlock3d box = new BoundBlock3d();
						box.Set(ent.GeometricExtents.MinPoint, ent.GeometricExtents.MaxPoint);
						box.TransformBy(pView.ViewingMatrix);
						Point3d a = box.GetMinimumPoint(), b = box.GetMaximumPoint();
						min = found ? new Point3d(Math.Min(min.X, a.X), Math.Min(min.Y, a.Y), Math.Min(min.Z, a.Z)) : a;
						max = found ? new Point3d(Math.Max(max.X, b.X), Math.Max(max.Y, b.Y), Math.Max(max.Z, b.Z)) : b;
						found = true;
					}
				}
			}
			if (found) {
				bbox.Set(min, max);
			}
			return found;
		}

		//平移函数
		private void dolly (Teigha.GraphicsSystem.View pView, int x, int y) {
			// The pixel offset is negated and passed through the inverse of
			// ScreenMatrix*ProjectionMatrix, which turns device pixels into a shift in view units
			// for Dolly.
			Vector3d v = new Vector3d(-x, -y, 0);
			v = v.TransformBy((pView.ScreenMatrix *
				pView.ProjectionMatrix).Inverse());
			pView.Dolly(v);
		}

		//调整cadPanel大小，刷新视图
		private void resize () {
			if (helperDevice != null) {
				Rectangle rect = cadPanel.Bounds;
				// Bounds are in the parent's coordinates, so offsetting by the panel's own
				// location gives a rectangle that starts at the panel's origin; for example,
				// (75,20,550,400) becomes (0,0,550,400).
				rect.Offset(-cadPanel.Location.X, -cadPanel.Location.Y);
			helperDevice.OnSize(rect);
			this.Invalidate();
		}
	}

		//鼠标按下事件
		private void cadView_mouseDown (object sender, MouseEventArgs e) {
			if (helperDevice == null) {
				return;
			}
			CurMousePos.X = e.X;
			CurMousePos.Y = e.Y;
			bMoveCad = true;
		}
		//鼠标移动事件，视图平移
		private void cadView_mouseMove (object sender, MouseEventArgs e) {
			if (helperDevice == null || !bMoveCad) {
				return;
			}
			using (Teigha.GraphicsSystem.View view = helperDevice.ActiveView) {
				// Each move pans by the change since the last event and then stores the new point,
				// so the steps add up to the whole drag.
				int X = e.X - CurMousePos.X;
				int Y = e.Y - CurMousePos.Y;
				CurMousePos.X = e.X;
				CurMousePos.Y = e.Y;
				dolly(view, X, Y);
				this.Invalidate();
			}
		}

		//鼠标松开事件
		private void cadView_mouseUp (object sender, MouseEventArgs e) {
			bMoveCad = false;
		}

		//上一页
		private void pageUpBtn_Click (object sender, EventArgs e) {
			// The index is moved before it is used, and setting CurrentLayout raises
			// LayoutSwitched, which rebuilds the device. For example, going back from index 1
			// shows index 0 and disables the back button.
			if (nPageCount > 1 && nCurrentPage > 0) {
				lm.CurrentLayout = (string)layoutList[--nCurrentPage];
				if (nCurrentPage < nPageCount - 1) {
					pageDownBtn.Enabled = true;
				}
				else {
					pageDownBtn.Enabled = false;
				}
				if (nCurrentPage > 0) {
					pageUpBtn.Enabled = true;
				}
				else {
					pageUpBtn.Enabled = false;
				}
				UpdatePageTxt();
			}
		}


		private void pageDownBtn_Click (object sender, EventArgs e) {
			if (nPageCount > 1 && nCurrentPage < nPageCount - 1) {
				lm.CurrentLayout = (string)layoutList[++nCurrentPage];
				if (nCurrentPage > 0) {
					pageUpBtn.Enabled = true;
				}
				else {
					pageUpBtn.Enabled = false;
				}
				if (nCurrentPage < nPageCount - 1) {
					pageDownBtn.Enabled = true;
				}
				else {
					pageDownBtn.Enabled = false;
				}
				UpdatePageTxt();
			}
		}

		/// <summary>
		/// Same rules as the page buttons: back is enabled only after the first page and forward
		/// only before the last, so with a single page both stay disabled.
		/// </summary>
		private void ChangePageBtnState () {
			if (nCurrentPage > 0) {
				pageUpBtn.Enabled = true;
			}
			else {
				pageUpBtn.Enabled = false;
			}
			if (nCurrentPage < nPageCount - 1) {
				pageDownBtn.Enabled = true;
			}
			else {
				pageDownBtn.Enabled = false;
			}
		}

		private void UpdatePageTxt () {
			// Shows a page number that starts at 1; for example, index 0 of 3 layouts reads 第1/3页.
			pageTxt.Text = String.Format("第{0}/{1}页", nCurrentPage + 1, nPageCount);
		}
	}
}
