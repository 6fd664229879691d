/*
 * Drives two UI handles from the mouse. The cursor's fraction of screen width places handleX
 * between the minX and maxX markers, and its fraction of screen height places handleY between minY
 * and maxY. Each axis updates only when all three of its references are set.
 */
using UnityEngine;

public class CursorSliderUI : MonoBehaviour
{
    [Header("Horizontal Slider (X)")]
    [Tooltip("L'elemento che si muove lungo l'asse X.")]
    [SerializeField] private RectTransform handleX;

    [Tooltip("Punto di posizione minima per l'asse X.")]
    [SerializeField] private RectTransform minX;

    [Tooltip("Punto di posizione massima per l'asse X.")]
    [SerializeField] private RectTransform maxX;

    [Header("Vertical Slider (Y)")]
    [Tooltip("L'elemento che si muove lungo l'asse Y.")]
    [SerializeField] private RectTransform handleY;

    [Tooltip("Punto di posizione minima per l'asse Y.")]
    [SerializeField] private RectTransform minY;

    [Tooltip("Punto di posizione massima per l'asse Y.")]
    [SerializeField] private RectTransform maxY;

    void Update()
    {
        // Logica per l'asse X
        if (handleX != null && minX != null && maxX != null)
        {
            // Clamp01 pins the handle to an end marker when the cursor leaves the window. For
            // example, x = 480 on a 1920-wide screen gives 0.25, a quarter of the way from minX to
            // maxX on both coordinates.
            float normalizedX = Mathf.Clamp01(Input.mousePosition.x / Screen.width);
            handleX.anchoredPosition = Vector2.Lerp(minX.anchoredPosition, maxX.anchoredPosition, normalizedX);
        }

        // Logica per l'asse Y
        if (handleY != null && minY != null && maxY != null)
        {
            float normalizedY = Mathf.Clamp01(Input.mousePosition.y / Screen.height);
            handleY.anchoredPosition = Vector2.Lerp(minY.anchoredPosition, maxY.anchoredPosition, normalizedY);
        }
    }
}
