namespace ZALRELIN.Device.Android
{
	public enum StartUpResult
	{
		/// <summary>
		/// 正确处理命令
		/// </summary>
		Ok = 0,
		/// <summary>
		/// 启动和处理命令出错
		/// </summary>
		Error,
		/// <summary>
		/// Fastboot不存在
		/// </summary>
		NotExist,
	}

	/// <summary>
	/// Called once for each output line.
	/// </summary>
	internal delegate void NewLineHandler(string line);
}
