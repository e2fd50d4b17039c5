/*
 * Mirrors the Toggle's state onto two objects, showing on and hiding off when checked and the
 * reverse when unchecked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleButton : MonoBehaviour
{
    private Toggle  toggle;
    public GameObject   on;
    public GameObject   off;

    private void Awake()
    {
        toggle = GetComponent<Toggle>();

        toggle.onValueChanged.AddListener((bool isOn) =>
        {
            on.SetActive(isOn);
            off.SetActive(!isOn);
        });
    }
}
