// Stand-in for the Play Games menu widget: keeps its interactable state.
public static class PlayGamesWidget {
	public static bool interactable = true;

	public static void EnableInteraction(bool enable) {
		interactable = enable;
	}
}
