using UnityEngine;


/// <summary>
/// Plain public fields with defaults and no validation here; for example, a downloadThreadsCount of
/// 0 is not rejected by this class.
/// </summary>
public class BMConfiger
{
	/// <summary>
	/// 是否要把所有的bundle开启压缩(默认是开启)
	/// </summary>
	public bool compress = true;

	/// <summary>
	/// 所有的bundle以这个后缀名
	/// </summary>
	public string bundleSuffix = "assetBundle";

	/// <summary>
	/// bundle的输出地址
	/// </summary>
	public string buildOutputPath = string.Empty;

	/// <summary>
	/// 编辑器加载的时候是否开启缓存(指的是BMEditorCacheHolder)
	/// </summary>
	public bool useCache = true;

	/// <summary>
	/// 是否要保证bundle生成的确定性，需要付出一定的性能代价
	/// </summary>
	public bool deterministicBundle = false;

	/// <summary>
	/// 是否要对每一个bundle进行crc校验
	/// 若不对bundle进行加密请关闭，能够提高加载速度
	/// </summary>
	public bool useCRC = false;

	/// <summary>
	/// 多线程下载的线程数，必须大于等于1
	/// </summary>
	public int downloadThreadsCount = 1;

	/// <summary>
	/// 下载bundle失败后的尝试次数
	/// </summary>
	public int downloadRetryTime = 2;

	/// <summary>
	/// bundle的版本
	/// </summary>
	public int bmVersion = 0;
}
