// Stand-in for the Unity IAP package: only the namespace is needed
namespace UnityEngine.Purchasing {
	internal static class PurchasingNamespace { }
}
