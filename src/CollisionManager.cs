/// <summary>
/// Crash gate: while a flip trigger spins the car, collisions do not crash it.
/// </summary>
public static class CollisionManager {
	public static bool flipping;
}
