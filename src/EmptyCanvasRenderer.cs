/*
 * A UI Graphic subclass that adds no drawing code; Test is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyCanvasRenderer : Graphic
{
    void Test()
    {

    }
}
