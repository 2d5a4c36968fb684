/*
 * Singleton that holds the canvas MushroomTip moves shown tips onto.
 */
using UnityEngine;

public class TipCanvas : MonoSingleton<TipCanvas>
{
    public Canvas tipCanvas;
}
