/*
 * Scrolls a ScrollRect vertically so the selected UI element stays in view. It collects the
 * Selectable elements under the content, or under one page child, and treats them as a grid with
 * numColumns per row. UpdateElement maps the row of the current EventSystem selection to a
 * normalized scroll position. Awake must run before ChooseNewPage or Start, since both use the
 * cached ScrollRect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectAutoScroll : MonoBehaviour
{
    public int numColumns = 10;

    List<Selectable> selectables = new List<Selectable>();
    private int elementCount;

    private ScrollRect ScrollRectComponent;

    public void ChooseNewPage(int page)
    {
        if (ScrollRectComponent)
        {
            // The list is replaced by the Selectables under the content's child at index page, so
            // scrolling only considers that page.
            ScrollRectComponent.content.transform.GetChild(page).GetComponentsInChildren<Selectable>(selectables);
            elementCount = selectables.Count;
        }
    }

    void Awake()
    {
        ScrollRectComponent = GetComponent<ScrollRect>();
    }

    void Start()
    {
        ScrollRectComponent.content.GetComponentsInChildren<Selectable>(selectables);
        elementCount = selectables.Count;
    }

    public void UpdateElement()
    {
        // With no elements there is nothing to scroll to, and the selection is left alone.
        if (elementCount > 0)
        {
            int selectedIndex = -1;
            Selectable targetSelectable =
                (EventSystem.current.currentSelectedGameObject) 
                ? EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>() : null;
         
            if (targetSelectable)
            {
                selectedIndex = selectables.IndexOf(targetSelectable);
            }

            if (selectedIndex > -1)
            {
                // Converts the element index to a row index, e.g. index 13 with 10 columns is row
                // 1.
                selectedIndex /= numColumns;
      
                // The last row index: 25 elements with 10 columns give (24)/10 = 2, so row 1 gives
                // value 0.5; a single row gives 0, avoiding a divide by zero.
                int maxIndex = (selectables.Count - 1) / numColumns;
                float value = maxIndex > 0 ? (float)selectedIndex / maxIndex : 0f;
      
                // Vertical normalized position is 1 at the top, so it is inverted: row 0 scrolls
                // to the top and the last row to the bottom.
                ScrollRectComponent.verticalNormalizedPosition = 1 - value;
            }
        }

    }
}
