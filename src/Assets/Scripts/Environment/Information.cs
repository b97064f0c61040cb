/*
 * On Awake, hides the level select canvas; onLetsGoPressed plays a click, shows level select and
 * hides the information canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Information : MonoBehaviour
{
    [SerializeField] private AudioSource clickSound;
    public Canvas levelSelectCanvas;
    public Canvas informationCanvas;
    private void Awake()
    {
        levelSelectCanvas.enabled = false;
    }

    public void onLetsGoPressed()
    {
        clickSound.Play();
        levelSelectCanvas.enabled = true;
        informationCanvas.enabled = false;
    }
}
