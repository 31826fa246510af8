/*
 * Spins its object about the world back axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class RotateForever : MonoBehaviour
{
	private void Update()
	{
		transform.Rotate(Vector3.back * this.rotationSpeed * Time.deltaTime, Space.World);
	}

	public float rotationSpeed = 60f;
}
