// Stand-in for the Unity engine: AssetBundleCreateRequest
namespace UnityEngine {
	public class AssetBundleCreateRequest : AsyncOperation {
		internal AssetBundleCreateRequest() { }
	}
}
