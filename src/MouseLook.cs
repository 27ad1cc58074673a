/*
 * Rotates its object each frame from the summed mouse and second-stick axes, keeping running yaw
 * and pitch totals clamped to the minimum and maximum fields.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]

public class MouseLook : MonoBehaviour {

	private float rotationY = 0F;
	private float rotationX = 0f;
	
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	public float minimumX = -360f;
	public float maximumX = 360f;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	void Update ()
	{
		rotationX += (Input.GetAxis("Horizontal2") + Input.GetAxis("Mouse X")) * sensitivityX;
		rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);
		
		rotationY += (Input.GetAxis("Vertical2") + Input.GetAxis("Mouse Y")) * sensitivityY;
		rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
		
		// Pitch is negated because a positive X Euler angle tilts down in Unity, so positive
		// vertical input looks up.
		transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0f);
	}
	
	void Start ()
	{
		// Make the rigid body not change rotation
		if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
	}
}
