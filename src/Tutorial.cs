/*
 * Pages through a fixed array of tutorial panels, showing one at a time while play is paused.
 * Enabling records the game state and time scale, zeroes the time scale and shows the first panel.
 * Each NextPanel call advances one panel; stepping past the last wraps to the first and either
 * restores the saved time scale, hides this object and sets the saved state again, or leaves the
 * exit to GameManager when the tutorial state was already active.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour{ 
    [SerializeField]
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    int currentPanel;
    private GameManager.GameState stateOnEnabling; 
    float timeScaleOnEnabling;

    public GameObject[] panels;
    public List<string> typesWhiteList;

    int lastPanel;

    void Awake()
    {
        lastPanel = 0;
        // Each read of the "tutorial" auto-property increments lastPanel first, so successive
        // reads give "1", "2", "3".
        TELLEREN.TELLEREN_Core.AutoProperties["tutorial"] = () => (++lastPanel).ToString();
    }

    void OnEnable()
    {
        stateOnEnabling = GameManager.Instance.state;
        // Saved in every mode, since play is paused in every mode and NextPanel restores it.
        timeScaleOnEnabling = Time.timeScale;
        Time.timeScale = 0;
        currentPanel = 0;
        UpdatePanels();
    }

    void OnValidate()
    {
        currentPanel = Mathf.Clamp(currentPanel, 0, panels.Length - 1);   
        UpdatePanels();
    }

    void UpdatePanels()
    {
        foreach(var panel in panels) {
            if (panel == null) continue;
            panel.SetActive(false);
        }

        if (panels[currentPanel] != null)
        {
            panels[currentPanel].SetActive(true);
        }
    }

    public void NextPanel()
    {
        currentPanel++;
        if (currentPanel >= panels.Length) {
            currentPanel = 0;
            if (stateOnEnabling != GameManager.GameState.Tutorial) {
                Time.timeScale = timeScaleOnEnabling;
                gameObject.SetActive(false);
                GameManager.Instance.SetGameState(stateOnEnabling);
            } else {
                GameManager.Instance.ExitTutorial();
            }
        }
        UpdatePanels();
    }
} 
