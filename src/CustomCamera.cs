/*
 * Holds references to a camera and a Cinemachine virtual camera; its Awake does nothing.
 */
using Cinemachine;
using UnityEngine;

public class CustomCamera : MonoBehaviour
{
	public Camera cam;
	public CinemachineVirtualCamera cmCam;

	private void Awake()
	{
	}
}
