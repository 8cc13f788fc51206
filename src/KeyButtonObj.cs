/*
 * Forwards a click on this button to the keypad, passing its configured character.
 */
using UnityEngine;

public class KeyButtonObj : MonoBehaviour
{
    [SerializeField] KeypadMgr keypadMgr;
    [SerializeField] char keyCode;

    void OnMouseDown()
    {
        keypadMgr.OnKeyBtnPressed(keyCode);
    }
}
