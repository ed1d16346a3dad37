using System.Collections.Generic;

/// <summary>
/// One built asset bundle as the bundle list describes it: its name, the asset paths it includes
/// and whether it holds a scene.
/// </summary>
public class BundleData
{
	public string name = string.Empty;
	public List<string> includs = new List<string>();
	public bool sceneBundle = false;
}
