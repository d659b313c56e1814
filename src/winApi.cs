/*
 * Declares the user32 calls the viewer uses to find, activate, message and measure windows, and a
 * RECT for GetWindowRect to fill; sequential layout keeps its fields in native order.
 */
using System;
using System.Runtime.InteropServices;

namespace CADView {
	//窗口矩形, 屏幕坐标
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT {
		public int Left;
		public int Top;
		/// <summary>
		/// Right and Bottom are edge coordinates, not sizes: a window's width is Right minus Left.
		/// </summary>
		public int Right;
		public int Bottom;
	}

	//用到的 user32 函数 (非 Windows 上由 stubs/user32 的 libuser32.so 提供)
	public static class winApi {
		[DllImport("user32.dll")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern int GetWindowThreadProcessId(IntPtr hWnd, out Int32 lpdwProcessId);

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// PostMessage queues the message and returns at once, where SendMessage waits until the
		/// window has handled it.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);
	}
}
