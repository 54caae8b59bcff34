/*
 * Keeps a rigidbody in step across the network: the owner writes its position and velocity, the
 * peer applies them. Disabling it (as a PullHandle does while pulling) pauses the sync.
 */
using UnityEngine;

[AddComponentMenu("Network/Network Rigidbody")]
[RequireComponent(typeof(Rigidbody))]
public class NetworkRigidbody : BaseScript {
	public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		if (!enabled) {
			return;
		}

		Vector3 pos = transform.position;
		Vector3 velocity = rigidbody.velocity;
		stream.Serialize(ref pos);
		stream.Serialize(ref velocity);

		if (stream.isReading) {
			transform.position = pos;
			rigidbody.velocity = velocity;
		}
	}
}
