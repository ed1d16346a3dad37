/*
 * Holds recorded per-bundle build data; numeric fields start at -1 or 0 until assigned.
 */
using UnityEngine;

public class BundleBuildState
{
	public string bundleName = string.Empty;
	public int version = -1;
	public uint crc = 0;
	public long size = -1;
	public string[] lastBuildDependencies;
	public long changeTime=-1;

	public BundleBuildState(){}

}
