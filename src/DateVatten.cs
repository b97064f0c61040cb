/*
 * The collectible that wins the level: using it hides the prompt, sends itself through the
 * interaction event, plays the win animation and sound, then after 2 seconds shows the win canvas
 * and deactivates itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DateVatten : Interactable<DateVatten>
{
	public Animator animator;
	public Canvas winCanvas;
	public GameObject continueButton;
	[SerializeField] private AudioSource winSoundEffect;
	
	private static readonly int Win = Animator.StringToHash("Win");

	private void Awake()
	{
		base.Awake();
		continueButton = winCanvas.gameObject.GetComponentInChildren<Button>().gameObject;
	}

	public override void Interact()
	{
		interactText.enabled = false;
		interactionEvent.Invoke(this);
		animator.SetBool(Win, true);
		winSoundEffect.Play();
		StartCoroutine(WaitAndDisable());
	}

	private IEnumerator WaitAndDisable()
	{
		yield return new WaitForSeconds(2);
		winCanvas.gameObject.SetActive(true);
		// Selecting the button lets a controller or keyboard confirm it without a mouse.
		EventSystem.current.SetSelectedGameObject(continueButton);
		gameObject.SetActive(false);
	}
}
