using UnityEngine;

/// <summary>Forwards an animation event (with a method name as its string) to another object.</summary>
public class AE_SendMessage : MonoBehaviour {
	public GameObject reciever;

	public void SendToReciever(string message) {
		reciever.SendMessage(message);
	}
}
