/*
 * Drives a three-step menu of initial canvas, information canvas, then level select. Each button
 * shows one canvas, hides the others, plays a click and moves controller selection to that
 * screen's first button. The cursor is hidden from Awake on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartMenu : MonoBehaviour
{
    public GameObject informationCanvas;
    public GameObject initialCanvas;
    public GameObject levelSelectCanvas;
    [SerializeField] private AudioSource clickSoundEffect;
    
    [Header("First selected options")]
    [SerializeField] private GameObject _start;
    [SerializeField] private GameObject _letsGo;
    [SerializeField] private GameObject _level1;

    private void Awake()
    {
        Cursor.visible = false;
        // Selecting a button up front lets keyboard or gamepad navigation work without a mouse,
        // matching the hidden cursor.
        EventSystem.current.SetSelectedGameObject(_start);
        informationCanvas.SetActive(false);
        levelSelectCanvas.SetActive(false);
    }

    public void onPlayButtonPressed()
    {
        informationCanvas.SetActive(true);
        initialCanvas.SetActive(false);
        levelSelectCanvas.SetActive(false);
        clickSoundEffect.Play();
        EventSystem.current.SetSelectedGameObject(_letsGo);
    }

    public void onQuitButtonPressed()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }
    
    public void OnLetsGoPressed()
    {
        levelSelectCanvas.SetActive(true);
        informationCanvas.SetActive(false);
        initialCanvas.SetActive(false);
        clickSoundEffect.Play();
        EventSystem.current.SetSelectedGameObject(_level1);
    }
    
}
