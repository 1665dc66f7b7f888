/*
 * An empty component with no fields or methods of its own.
 */
namespace SwipePanels
{
    public class SwipePanelMarker : UnityEngine.MonoBehaviour
    {
    }
}
