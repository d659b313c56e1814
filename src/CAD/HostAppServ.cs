using System;
using System.Configuration;
using System.IO;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace CADView.CAD {
	//程序的宿主服务
	public class HostAppServ : HostApplicationServices {
		// The services object stays with Form1, which releases it.
		public HostAppServ (Services dd) {
		}

		//某类文件所在的文件夹, 取自程序的设置 (CADView.exe.config 的 appSettings), 相对路径以程序所在文件夹为准; 未设置时为空串
		public String FindConfigPath (String configType) {
			String dir = ConfigurationManager.AppSettings[configType];
			return String.IsNullOrEmpty(dir) ? "" : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
		}
	}
}
