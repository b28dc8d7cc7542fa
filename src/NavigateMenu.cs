/*
 * Changes scene from a menu and restores the time scale. When a level is set, it goes through the
 * level's ExitLevel so progress is saved, and sceneName is not used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NavigateMenu : MonoBehaviour
{
    public LevelController level;

    public void SwitchScene(string sceneName)
    {
        if(level)
        {
            level.ExitLevel();
            Time.timeScale = 1;
        }
        else
        {
            SceneManager.LoadScene(sceneName);
            Time.timeScale = 1;
        }
    }
}
