/*
 * Entry point: with a file path and an optional window handle given as a decimal number, it opens
 * the file in a single viewer instance; with no arguments it does nothing.
 */
using System;
using System.Windows.Forms;
using CADView.Properties;

namespace CADView
{
	static class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length != 0)
			{
				#region 直接运行自身方式
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				SoftHelper.SoftSingle<Form1>(args[0], args.Length>1 ? new IntPtr(Convert.ToInt32(args[1])) : IntPtr.Zero);
				#endregion
			}
		}
	}
}
