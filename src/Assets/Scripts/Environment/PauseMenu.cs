/*
 * Toggles a pause state with Escape. Pausing switches input to the Menu action map, shows the
 * pause canvas, sets Time.timeScale to 0, disables the Albin component and selects the Resume
 * button; resuming reverses each step. The other public methods swap between the pause and
 * controls canvases or leave the level, and those that load a scene first reset timeScale to 1,
 * since the value persists across scene loads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class PauseMenu : MonoBehaviour
{
    public GameObject pauseMenu;

    public bool isPaused;

    [Header("Menu objects")]
    public GameObject controlsCanvas;
    public GameObject pauseCanvas;
    
    [Header("First Selected Options")]
    [SerializeField] private GameObject Resume;
    [SerializeField] private GameObject Back;

    
    [Header("Miscellaneous")]
    [SerializeField] protected AudioSource clickSoundEffect;

    public Albin albin;

    [SerializeField]
    private InputManager _inputManager;
    
    
    void Start()
    {
        // Relies on InputManager.Instance having been assigned in its Awake, which runs before any
        // Start in the scene.
        albin = FindFirstObjectByType<Albin>();
        _inputManager = InputManager.Instance;
        pauseMenu.SetActive(false);
        controlsCanvas.SetActive(false);
        pauseCanvas.SetActive(false);
        
    }

    void Update()
    { 
        if (Input.GetKeyDown(KeyCode.Escape))
        {
           if (isPaused)
           {
            ResumeGame();
            }
           else
           {
              PauseGame();
           }
        }
        
       
    }

    public void PauseGame()
    {
        _inputManager.ToMenu();
        pauseMenu.SetActive(true);
        controlsCanvas.SetActive(false);
        pauseCanvas.SetActive(true);
        Time.timeScale = 0f;
        albin.enabled = false;
        isPaused = true;
        // Giving the event system a selected object lets keyboard or gamepad navigation start on
        // Resume.
        EventSystem.current.SetSelectedGameObject(Resume);
    }
    
    public void ResumeGame()
    {
        _inputManager.ToGame();
        albin.enabled = true;
        pauseMenu.SetActive(false);
        controlsCanvas.SetActive(false);
        pauseCanvas.SetActive(false);
        Time.timeScale = 1f;
        clickSoundEffect.Play();
        isPaused = false;
        EventSystem.current.SetSelectedGameObject(null);

    }

    public void GoToMainMenu()
    {
        Time.timeScale = 1f;
        clickSoundEffect.Play();
        SceneManager.LoadScene("StartMenu");
    }

    public void OpenControls()
    {
        controlsCanvas.SetActive(true);
        pauseCanvas.SetActive(false);
        // Selecting Back on the controls canvas mirrors GoBack, which selects Resume again.
        EventSystem.current.SetSelectedGameObject(Back);
    }

    public void GoBack()
    {
        controlsCanvas.SetActive(false);
        pauseCanvas.SetActive(true);
        EventSystem.current.SetSelectedGameObject(Resume);
    }

    public void QuitGame()
    {
        clickSoundEffect.Play();
        Application.Quit();
    }

    public void RestartLevel()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(
            SceneManager.GetActiveScene().name);
    }
}
