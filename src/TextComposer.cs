/*
 * Types text into a UI Text one character at a time, with a 0.05 second delay per character and a
 * 0.5 second pause at the end. When strings is non-empty it cycles through those entries in order
 * and loops back to the start. Setting TextToCompose restarts typing with the new text, and
 * OnEnable can restart it too. Disabling stops typing and clears the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextComposer : MonoBehaviour
{
    /// <summary>
    /// Stays -1 when strings is empty, which means there is no list to cycle through.
    /// </summary>
    private int currentStringIndex = -1;
    private string textToCompose;
    [SerializeField] private Text targetText;
    [SerializeField] private string[] strings;
    public bool composeOnEnable = false;

    public string TextToCompose
    {
        set
        {
            textToCompose = value;
            OnTextChanged();
        }
    }

    void Awake()
    {
        // Loads the first entry so it is ready to type if composeOnEnable starts a pass.
        if (strings.Length > 0)
        {
            currentStringIndex = 0;
            textToCompose = strings[currentStringIndex];
        }
    }

    protected void OnTextChanged()
    {
        targetText.text = "";
        // Stops any earlier pass so two coroutines never append to the same Text.
        StopAllCoroutines();
        StartCoroutine(Compose());
    }

    public void OnEnable()
    {
        if (composeOnEnable)
        {
            OnTextChanged();
        }
    }
    private void OnDisable()
    {
        StopAllCoroutines();
        ClearText();
    }

    IEnumerator Compose()
    {
        // Each character is appended after its delay, so a 20-character string takes about one
        // second to type.
        for (int i = 0; i < textToCompose.Length; i++)
        {
            yield return new WaitForSeconds(0.05f);
            targetText.text += textToCompose[i];
        }

        yield return new WaitForSeconds(0.5f);
        OnTextEnds();
    }

    void OnTextEnds()
    {
        if (strings.Length > 0)
        {
            // Wraps around: with 3 strings, index 2 goes back to 0. After a text set through
            // TextToCompose finishes, typing continues with the next entry of strings.
            currentStringIndex = (currentStringIndex + 1) % strings.Length;
            textToCompose = strings[currentStringIndex];
            ClearText();
            StartCoroutine(Compose());
        }
    }

    public void ClearText()
    {
        targetText.text = "";
    }
}
