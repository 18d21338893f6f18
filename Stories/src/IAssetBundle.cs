/// <summary>
/// A loaded asset bundle, real (AssetBundleAdapter) or simulated, as the asset-bundle manager
/// hands it out.
/// </summary>
public interface IAssetBundle
{
	string name { get; set; }

	string[] GetAllAssetNames();

	string[] GetAllScenePaths();

	UnityEngine.Object LoadAsset(string name);

	IAssetBundleRequest LoadAssetAsync(string name);

	IAssetBundleRequest LoadAssetAsync<T>(string name) where T : UnityEngine.Object;

	void Unload(bool unloadAllLoadedObjects);
}
