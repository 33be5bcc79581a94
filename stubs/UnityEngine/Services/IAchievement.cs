// Stand-in for the Unity social platform API: an achievement's progress
namespace UnityEngine.SocialPlatforms {
	public interface IAchievement {
		string id { get; set; }
		double percentCompleted { get; set; }
	}
}
