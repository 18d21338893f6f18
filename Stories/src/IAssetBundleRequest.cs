/// <summary>
/// Loading of an asset from an IAssetBundle; asset is set once isDone.
/// </summary>
public interface IAssetBundleRequest : IAsyncOperation
{
	UnityEngine.Object asset { get; }
}
