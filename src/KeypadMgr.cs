/*
 * Runs a four-character keypad that unlocks the bunker. Each press appends a character to the
 * display, and the fourth character starts CheckCode. After one second CheckCode compares the text
 * with the code loaded from saves in Start. A match opens the door; a mismatch shows the wrong
 * material, clears the text and restores the idle material one second later. Once opened, IsOpen
 * makes every later enable reopen at once.
 */
using System.Collections;
using UnityEngine;

public class KeypadMgr : MonoBehaviour
{
    string code;
    [SerializeField] TextMesh display;
    [SerializeField] BunkerMgr bunkerMgr;
    [SerializeField] Transform buttonsParent;
    [SerializeField] AudioClip OkSound;
    [SerializeField] AudioClip WrongSound;
    [SerializeField] AudioClip ButtonSound;
    /// <summary>
    /// Index 0 is the idle material, 1 the success material and 2 the wrong-code material.
    /// </summary>
    public Material[] KeypadMats;
    AudioSource audioSource;

    bool isCheckingCode;

    public bool IsOpen
    {
        get;
        private set;
    }

    // Start is called before the first frame update
    void Start()
    {
        code = Saves.instance.GetDucks().GetDecryptedCode();
        audioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        if (IsOpen)
        {
            // This re-hides the buttons and calls OnBunkerEnter again each time the object is
            // re-enabled after opening.
            OpenDoor();
        }
        else
        {
            buttonsParent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A disable stops a running check, so input is let through again; the next press checks the
    /// text that is still there.
    /// </summary>
    void OnDisable()
    {
        isCheckingCode = false;
    }

    public void OpenDoor()
    {
        IsOpen = true;
        buttonsParent.gameObject.SetActive(false);
        bunkerMgr.OnBunkerEnter();
    }

    IEnumerator CheckCode()
    {
        // StartCoroutine runs up to the first yield immediately, so the flag is already set before
        // OnKeyBtnPressed returns.
        isCheckingCode = true;

        yield return new WaitForSeconds(1);

        // The comparison is exact, so only a four-character stored code can ever match.
        if (display.text == code)
        {
            GetComponent<MeshRenderer>().material = KeypadMats[1];
            audioSource.PlayOneShot(OkSound);
            OpenDoor();
        }
        else
        {
            GetComponent<MeshRenderer>().material = KeypadMats[2];
            audioSource.PlayOneShot(WrongSound);
            display.text = "";
            yield return new WaitForSeconds(1);
            GetComponent<MeshRenderer>().material = KeypadMats[0];
        }
        isCheckingCode = false;
    }

    public void OnKeyBtnPressed(char c)
    {
        if (isCheckingCode)
        {
            return;
        }
        // Presses past four characters add nothing but still play the button sound.
        if (display.text.Length < 4)
        {
            display.text += c;
        }

        audioSource.PlayOneShot(ButtonSound);

        if (display.text.Length == 4)
        {
            StartCoroutine(CheckCode());
        }
    }


}
